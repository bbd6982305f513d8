// Stand-in for WMI (System.Management), which Mono lacks and which needs a Windows host.
// It answers "SELECT * FROM <class>" from the file that WMI_DATA names, one instance a line:
//   ProcessorBiosInfo 2400 1800 1200   the P-state frequencies in MHz, P0 first
//   ProcessorPerformance True 1800     Active, then the current frequency
// A class with no line, or no file, fails as WMI does: Get() throws ManagementException.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementBaseObject
    {
        Dictionary<string, object> Properties = new Dictionary<string, object>();
        public object this[string Name]
        {
            // An unknown name throws KeyNotFoundException here, where System.Management throws
            // ManagementException.
            get { return Properties[Name]; }
            set { Properties[Name] = value; }
        }
    }
    public class ManagementObject : ManagementBaseObject
    {
    }
    public class ManagementException : Exception
    {
        public ManagementException(string Message) : base(Message)
        {
        }
    }
    public class ManagementObjectSearcher
    {
        string WmiClass;
        /// <summary>
        /// Scope is ignored and only the last word of Query is kept, while WMI parses the whole
        /// query in that namespace.
        /// </summary>
        public ManagementObjectSearcher(string Scope, string Query)
        {
            WmiClass = Query.Substring(Query.LastIndexOf(' ') + 1);
        }
        public List<ManagementObject> Get()
        {
            List<ManagementObject> Found = new List<ManagementObject>();
            string DataFile = Environment.GetEnvironmentVariable("WMI_DATA");
            foreach (string Line in File.Exists(DataFile) ? File.ReadAllLines(DataFile) : new string[0])
            {
                string[] Fields = Line.Split(' ');
                if (Fields[0] != WmiClass)
                {
                    continue;
                }
                ManagementObject WmiObject = new ManagementObject();
                if (WmiClass == "ProcessorPerformance")
                {
                    WmiObject["Active"] = bool.Parse(Fields[1]);
                    WmiObject["frequency"] = uint.Parse(Fields[2]);
                }
                else
                {
                    ManagementBaseObject[] State = new ManagementBaseObject[Fields.Length - 1];
                    for (int i = 0; i < State.Length; i++)
                    {
                        State[i] = new ManagementBaseObject();
                        State[i]["Frequency"] = uint.Parse(Fields[i + 1]);
                    }
                    ManagementBaseObject Pss = new ManagementBaseObject();
                    Pss["Count"] = (uint)State.Length;
                    Pss["State"] = State;
                    WmiObject["Pss"] = Pss;
                }
                Found.Add(WmiObject);
            }
            if (Found.Count == 0)
            {
                throw new ManagementException("Not supported");
            }
            return Found;
        }
    }
}
