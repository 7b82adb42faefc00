/*
 * Describes one recently opened file and its project metadata. Read-only properties build the
 * display text for it.
 */
namespace designIT7.Models
{
    public class RecentFile
    {
        public bool Error {get;set;}

        public string FileName { get; set; }

        public string ProjectName { get; set; }
        public string ProjectFor { get; set; }

        public string DateModified { get; set; }

        public string ProjectReference { get; set; }
        public string ProjectAddress { get; set; }

        /// <summary>
        /// Starts from the shortened file name and appends a line for each of project name,
        /// prefixed reference and "For:" that is non-empty. ProjectAddress is not included.
        /// </summary>
        public string FileDetails { get {

                string TheDetails;

                TheDetails = AbbrevFileName;

                if (!string.IsNullOrEmpty(ProjectName))
                {
                    TheDetails = TheDetails + "\nProject name: " + ProjectName;
                }

                if (!string.IsNullOrEmpty(ProjectReferencePretty))
                {
                    TheDetails = TheDetails + "\n" + ProjectReferencePretty;
                }

                if (!string.IsNullOrEmpty(ProjectFor))
                {
                    TheDetails = TheDetails + "\nFor: " + ProjectFor;
                }

                return TheDetails;
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no reference, so FileDetails
        /// skips it.
        /// </summary>
        public string ProjectReferencePretty { get
            {

                if (!string.IsNullOrEmpty(ProjectReference))
                {
                    return "Project Reference: " + ProjectReference;
                }
                else
                {
                    return "";
                }

            }
        }

        /// <summary>
        /// Formatted like ProjectReferencePretty. It is not used by FileDetails.
        /// </summary>
        public string ProjectAddressPretty
        {
            get
            {

                if (!string.IsNullOrEmpty(ProjectAddress))
                {
                    return "Project Address: " + ProjectAddress;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// FileName must be non-null. A name longer than 120 characters keeps its first and last
        /// 55. For example, a 200-character name becomes 55 + 5 + 55 = 115 characters.
        /// </summary>
        public string AbbrevFileName { get
            {

                if (this.FileName.Length > 120)
                {
                    return this.FileName.Substring(0, 55) + " ... " + this.FileName.Substring(this.FileName.Length - 55, 55);
                } else
                {
                    return this.FileName;
                }
                
            }
        }




    }
}
