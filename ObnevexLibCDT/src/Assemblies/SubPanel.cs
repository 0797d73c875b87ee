/*
 * Parses a subpanel body after the shared assembly header, dispatching each line by its function
 * id until the SPE; marker line. The loop only peeks, so each branch's own Parse reads the line it
 * was chosen for. SUB lines become Subassembly objects; ids found in the component lookup are
 * created by reflection and added to Components; blank lines are skipped and any other line
 * throws.
 */
using Obnevex.LibCDT.Components;
using System;
using System.Collections.Generic;

namespace Obnevex.LibCDT.Assemblies
{
    public class SubPanel : Assembly
    {
        public override void Parse(CDTFileReader reader)
        {
            base.Parse(reader);
            string? line = null;
            FunctionIdDictionary componentTypes = ReflectionTools.GetComponentClasses();
            while((line = reader.PeekLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    line = reader.ReadLine();
                    continue;
                }
                if (line.Equals(FunctionEnds.SUBPANEL_END))
                {
                    line = reader.ReadLine();
                    return;
                }
                string functionId = line.GetFunctionId();
                // Checked before the lookup, so SUB lines always land in Subassemblies even though
                // Subassembly is tagged as a component.
                if (functionId == "SUB")
                {
                    var subassembly = new Subassembly();
                    subassembly.Parse(reader);
                    Subassemblies.Add(subassembly);
                } else if(componentTypes.ContainsKey(functionId))
                {
                    var component = (IComponent)Activator.CreateInstance(componentTypes[functionId])!;
                    component.ThrowIfNull();
                    component!.Parse(reader);
                    Components.Add(component);
                } else
                {
                    throw new Exception("Could not parse line: " + line);
                }
            }
        }

        public List<Subassembly> Subassemblies { get; set; } = new List<Subassembly>();
    }

}
