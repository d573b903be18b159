// Does the CAD host's part: loads a drawing, then runs the commands typed.
using System;
using System.IO;
using System.Reflection;
using Bricscad.CivilTin;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace TinDrapePoly
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Each line of the file names a kind of entity in its first word, followed by
            // coordinates in groups of three.
            foreach (string line in File.ReadAllLines(args[0]))
            {
                string[] words = line.Split(' ');
                Point3dCollection points = new Point3dCollection();
                // Only complete triples are read, so leftover words are ignored. For example,
                // "open 0 0 0 1 1 1 2" gives two points.
                for (int i = 1; i + 2 < words.Length; i += 3)
                    points.Add(new Point3d(double.Parse(words[i]), double.Parse(words[i + 1]), double.Parse(words[i + 2])));
                // A first word of "tin" makes a TIN surface. Any other word makes a polyline,
                // which is closed only when that word is "closed".
                TinSurfaceDrape.AddToModelSpace(words[0] == "tin" ? new CivilTinSurface(points) : new Polyline(points) { Closed = words[0] == "closed" });
            }
            while (true)
            {
                foreach (Entity entity in HostApplicationServices.WorkingDatabase.ModelSpace)
                    Console.WriteLine(entity);
                Console.Write("Command: ");
                string name = Console.ReadLine();
                // End of input ends the program, so scripted runs stop without needing an exit
                // command.
                if (name == null)
                    return;
                // Methods without the attribute yield null through ?. and never match. A match is
                // invoked as static with no arguments.
                MethodInfo command = Array.Find(typeof(TinSurfaceDrape).GetMethods(), method => method.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName == name);
                if (command == null)
                    Console.WriteLine(string.Format("Unknown command: {0}", name));
                else
                    command.Invoke(null, null);
            }
        }
    }
}
