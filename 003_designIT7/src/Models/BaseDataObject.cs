/*
 * Base for data models: it extends the view-model base and gives each new instance a fresh GUID
 * string as its Id.
 */
using System;
using designIT7.ViewModels;

namespace designIT7.Models
{
    public class BaseDataObject : BaseViewModel
    {
        public BaseDataObject()
        {
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public DateTimeOffset UpdatedAt { get; set; }

        public string AzureVersion { get; set; }

        public string Title { get; set; }

        public string Details { get; set; }
    }
}
