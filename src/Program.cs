/*
 * Reads a fixed XML config file, finds each panel whose first node mentions AppsPanel, swaps a
 * visible element holding false for one holding true, saves the file and then ends matching
 * processes. Each failure prints a message, waits for Enter and returns its own exit code: 1 for
 * load, 3 for a missing node, 2 for save.
 */
using System;

using System.Xml.Linq;

namespace CCAppFix
{
    class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("Adobe App Tabs Fix - Created by PRIVODEX OIT Endpoint Engineering");

            Console.WriteLine("Loading Config XML...");
            var configXML = new XDocument();
            try
            {
                configXML = XDocument.Load(@"C:\Program Files (x86)\Common Files\Adobe\OOBE\Configs\ServiceConfig.xml");
            }
            catch
            {
                Console.WriteLine("Failed to find config file. Check file permissions. Are you running as admin? Press enter to close.");
                Console.ReadLine();
                return 1;
            }

            Console.WriteLine("Changing Config...");
            bool hasMadeChange = false;
            foreach (XElement panel in configXML.Root.Elements("panel"))
            {
                if (panel.FirstNode.ToString().Contains("AppsPanel"))
                {
                    XNode node = panel.FirstNode;

                    while (node.NextNode != null)
                    {
                        node = node.NextNode;

                        // The test runs on the whole serialized node, so any node whose markup has
                        // both words matches, such as <visible>false</visible>. After Remove the
                        // node has no parent, so NextNode is null and the loop ends, and the new
                        // element goes at the end of the panel.
                        if (node.ToString().Contains("false") && node.ToString().Contains("visible"))
                        {
                            hasMadeChange = true;
                            node.Remove();
                            panel.Add(new XElement("visible", "true"));
                        }
                        else if (node.ToString().Contains("true") && node.ToString().Contains("visible"))
                        {
                            Console.WriteLine("Your config file is already set up properly. Press enter to end.");
                            Console.ReadLine();
                            return 0;
                        }
                    }

                    // hasMadeChange is never reset, so once one panel has changed, a later
                    // matching panel with no visible node does not reach this exit.
                    if (!hasMadeChange)
                    {
                        Console.WriteLine("Failed to find node. Your XML may be corrupted. Press enter to end.");
                        Console.ReadLine();
                        return 3;
                    }
                }
            }

            Console.WriteLine("Saving Changes...");
            try
            {
                configXML.Save(@"C:\Program Files (x86)\Common Files\Adobe\OOBE\Configs\ServiceConfig.xml");
            }
            catch
            {
                Console.WriteLine("Failed to save config file. Press enter to close.");
                Console.ReadLine();
                return 2;
            }

            // Names are matched by substring, and this step runs only after the save has
            // succeeded.
            var processes = System.Diagnostics.Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                if (processes[i].ProcessName.Contains("Adobe"))
                {
                    try
                    {
                        processes[i].Kill();
                    }
                    catch
                    {
                        // The process has already exited or may not be closed; go on with the rest.
                    }
                }
            }

            Console.WriteLine();
            Console.WriteLine("Adobe Creative Cloud will need to be reopened. Press Enter to finish.");
            Console.ReadLine();

            return 0;
        }
    }
}
