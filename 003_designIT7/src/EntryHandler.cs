/*
 * Declares EntryHandler, whose single static method AddDone has an empty body and does nothing.
 */
using BrileVik_MAUI;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using designIT7.Helpers;
using designIT7.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace designIT7
{
    public class EntryHandler
    {
        public static void AddDone()
        {
        }
    }
}
