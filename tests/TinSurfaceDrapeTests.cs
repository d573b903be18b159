/*
 * Runs the example program on its drawing file with scripted console input, then checks what is
 * left in model space. Each run installs a fresh working database and redirects Console, so the
 * tests share static state.
 */
using System;
using System.IO;
using System.Linq;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Xunit;

namespace TinDrapePoly.Tests
{
    public class TinSurfaceDrapeTests
    {
        static Database db;

        static string Run(string input)
        {
            // The asserts expect the drawing alone to add two entities, which they skip or count.
            HostApplicationServices.WorkingDatabase = db = new Database();
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            Program.Main(new[] { "../../../../example/drawing.txt" });
            return output.ToString();
        }

        [Fact]
        public void DrapesEachPathAsRed3dPolyline()
        {
            // Entity 2 is rejected first, and then 1 and 2 are picked. End of input then returns
            // from Main.
            Assert.Contains("Not a TIN surface!", Run("TinDrapePoly\n2\n1\n2\n"));
            Assert.Equal(new[] { "3 Polyline3d colour 1: (1,1,1) (5,2,5)", "4 Polyline3d colour 1: (8,8,8) (1,1,1)" }, db.ModelSpace.Skip(2).Select(entity => entity.ToString()));
        }

        [Fact]
        public void CancelledPickDrawsNothing()
        {
            // An empty line cancels the pick.
            Run("TinDrapePoly\n\n");
            Assert.Equal(2, db.ModelSpace.Count);
        }

        [Fact]
        public void AddToModelSpaceSkipsNull()
        {
            // Empty input only loads the drawing, because the first ReadLine gives null.
            Run("");
            Polyline first = new Polyline(new Point3dCollection());
            Polyline second = new Polyline(new Point3dCollection());
            ObjectIdCollection ids = TinSurfaceDrape.AddToModelSpace(first, null, second);
            Assert.Equal(new DBObject[] { first, second }, ids.Select(id => id.Target));
            Assert.Equal(new Entity[] { first, second }, db.ModelSpace.Skip(2));
        }
    }
}
