using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using solsaFen.Engineering_Simple;
using solsaFen.Members;

namespace solsaFen
{
    /// <summary>
    /// Reads the members and results of a project file back into their own classes: a member with
    /// a ScenarioDesign is a calculator member, any other a simple member; results with a
    /// CapacityRatio are simple results.
    /// </summary>
    public class calsavikCS_ResultsConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(calsavikCS_MemberBase) || objectType == typeof(calsavikCS_ResultsBase);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject o = JObject.Load(reader);
            Type t;
            if (objectType == typeof(calsavikCS_MemberBase))
            {
                t = o["ScenarioDesign"] != null ? typeof(calsavikCS_MemberCalculator) : typeof(calsavikCS_Member);
            }
            else
            {
                t = o["CapacityRatio"] != null ? typeof(calsavikCS_SimpleCalcResults) : typeof(calsavikCS_Results);
            }
            object target = Activator.CreateInstance(t);
            serializer.Populate(o.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Reads a section back into its own kind: I-joist (FlangeDepth), plywood (PlyName) or solid.
    /// </summary>
    public class calsavikCS_WebConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(calsavikCS_Section);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject o = JObject.Load(reader);
            calsavikCS_Section target = o["FlangeDepth"] != null ? new calsavikCS_IbeamSection()
                : o["PlyName"] != null ? new calsavikCS_PlywoodSection() : (calsavikCS_Section)new calsavikCS_SolidSection();
            serializer.Populate(o.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
