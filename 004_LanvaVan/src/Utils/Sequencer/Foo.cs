/*
 * Prints a command tree to the console for inspection by climbing from a given command to its
 * model's root, then walking depth-first and writing each command with its hash code, indented one
 * tab per depth. Parameters whose type hierarchy declares a "_sourceParameter" field are printed
 * with the linked source parameter. Other parameters print only when their direction is Out.
 */
using System;
using System.Reflection;

namespace LanvaVan.Utils.Sequencer
{
    public static class Foo
    {
        public static void DumpMe( IExecCommand command )
        {
            // Output starts at the root, so the whole tree prints, not just the subtree below the
            // passed command.
            var root = CommandModel.FindRootOfCommandModel( command );

            DumpCommand( root, 0 );
        }

        public static void DumpCommand(IExecCommand e, int indent)
        {
            for (int i = 0; i < indent; i++)
            {
                Console.Write("\t");
            }
            Console.WriteLine("C - {0} [{1}]", e.Text, e.GetHashCode());

            foreach( var p in e.CommandParameters13)
            {
                FieldInfo fi = null;                
                var t = p.GetType();
                // The loop walks up base types because private fields declared on a base class
                // aren't found through the derived type.
                do
                {
                    fi = t.GetField("_sourceParameter", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    t = t.BaseType;                    
                }
                while (t != null && fi == null);

                if (fi != null)
                {
                    // The field value is cast with "as", so a value that isn't an
                    // ICommandParameter prints as "<null>" with hash 0.
                    var sourceParameter = fi.GetValue(p) as ICommandParameter;
                    for (int i = 0; i < indent; i++)
                    {
                        Console.Write("\t");
                    }
                    Console.WriteLine(" SCP - {0} [{1}] S-{2} [{3}]", p.Text, p.GetHashCode(), sourceParameter == null ? "<null>" : sourceParameter.Text, sourceParameter == null ? 0 : sourceParameter.GetHashCode());
                }
                else if (p.Direction == IParameterDirection.Out)
                {
                    for (int i = 0; i < indent; i++)
                    {
                        Console.Write("\t");
                    }
                    Console.WriteLine(" P   - {0} [{1}]", p.Text, p.GetHashCode());
                }

            }            
            
            foreach (var c in e.Commands)
            {
                // Each child is cast to IExecCommand and printed one tab deeper.
                DumpCommand((IExecCommand)c, indent+1);
            }
        }
    }
}
