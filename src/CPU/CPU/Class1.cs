/*
 * Reads the processor's performance states through WMI and reports which one the processor is
 * running in now. GetCPUFrq first gets the current frequency and Active flag from
 * ProcessorPerformance. It then walks each ProcessorBiosInfo Pss state table and picks the first
 * state whose frequency text equals the current one. Main prints the index, frequency and flag.
 */
using System;
using System.Management;

namespace CPU
{
    public class CPUFrq
    {
        string CrrFrq;
        string FrqPhase;
        uint AddP0;
        /// <summary>
        /// The outputs start as 0, empty and false, and they keep those values when no state
        /// matches or a WMI query fails; a failure only shows a message box.
        /// </summary>
        public void GetCPUFrq(out uint Phase, out string ShowCrrFRQ, out bool Active)
        {
            Phase = 0;
            ShowCrrFRQ = "";
            Active = false;
            try
            {

                ManagementObjectSearcher q = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM ProcessorBiosInfo");
                // The current frequency goes into the CrrFrq field before the loop because every
                // state is compared against it.
                GetCPUCURRFrq(out CrrFrq, out Active);
                foreach (ManagementObject WmiObject in q.Get())
                {

                    ManagementBaseObject PssPstPure = (ManagementBaseObject)WmiObject["Pss"];
                    uint Count = (uint)PssPstPure["Count"];
                    ManagementBaseObject[] StatePst = (ManagementBaseObject[])PssPstPure["State"];

                    for (uint i = 0; i < Count; i++)
                    {
                        ManagementBaseObject SpecificPst = StatePst[i];
                        FrqPhase = SpecificPst["Frequency"].ToString();
                        uint FRQ = (uint)SpecificPst["Frequency"];
                        // Both sides are compared as text, so a match needs WMI's decimal strings
                        // to be identical.
                        if (CrrFrq == FrqPhase)
                        {
                            if (i == 0)
                            {
                                // State 0 is reported 30 percent higher, truncated to a whole
                                // number: 1000 gets 300 added, so "1300" is shown.
                                AddP0 = (uint)(FRQ * 0.3);
                                FRQ = AddP0 + FRQ;
                                Phase = i;
                                ShowCrrFRQ = FRQ.ToString();
                                break;
                            }
                            Phase = i;
                            ShowCrrFRQ = CrrFrq;
                            break;
                        }
                    }
                }
            }
            catch (ManagementException e)
            {
                System.Windows.Forms.MessageBox.Show("An error occurred while querying for WMI data: " + e.Message);
            }
        }
        public void GetCPUCURRFrq(out string Frq, out bool support)
        {
            Frq = "";
            support = false;
            try
            {
                ManagementObjectSearcher qq = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM ProcessorPerformance");
                // Each instance overwrites the outputs, so the last one's values are returned;
                // with no instances, "" and false remain.
                foreach (ManagementObject WmiObject in qq.Get())
                {
                    support = (bool)WmiObject["Active"];
                    Frq = WmiObject["frequency"].ToString();
                }
            }
            catch (ManagementException e)
            {
                System.Windows.Forms.MessageBox.Show("An error occurred while querying for WMI data: " + e.Message);
            }
        }
    }
    public class Program
    {
        public static void Main(string[] args)
        {
            uint p = 0;
            string fq = "";
            bool p_state = false;
            CPUFrq cpuF = new CPUFrq();
            cpuF.GetCPUFrq(out p, out fq, out p_state);
            Console.WriteLine("Phase {0}", p);
            Console.WriteLine("Frequency {0}", fq);
            Console.WriteLine("Support P State {0}", p_state);
        }
    }
}
