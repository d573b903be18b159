// A stand-in for the CAD host's API: what the plug-in, tests and example call.
using System;
using System.Collections.Generic;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Teigha.Runtime
{
    public class CommandMethodAttribute(string globalName) : Attribute
    {
        public readonly string GlobalName = globalName;
    }
}

namespace Teigha.Colors
{
    // Gives the plug-in's import of this namespace a type to stand on.
    internal class Unused
    {
    }
}

namespace Teigha.Geometry
{
    public readonly record struct Point3d(double X, double Y, double Z)
    {
        public override string ToString() => string.Format("({0:0.###},{1:0.###},{2:0.###})", X, Y, Z);
    }

    public class Point3dCollection : List<Point3d>
    {
    }
}

namespace Teigha.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum Poly3dType
    {
        SimplePoly
    }

    public readonly record struct ObjectId(DBObject Target);

    public class ObjectIdCollection : List<ObjectId>
    {
    }

    public class DBObject
    {
    }

    public abstract class Entity(Point3dCollection points) : DBObject
    {
        public int ColorIndex;
        internal int Number;
        protected readonly Point3dCollection Points = points;

        public override string ToString() => string.Format("{0} {1} colour {2}: {3}", Number, GetType().Name, ColorIndex, string.Join(" ", Points));
    }

    public class Polyline(Point3dCollection vertices) : Entity(vertices)
    {
        public bool Closed;

        public int NumberOfVertices => Points.Count;

        public Point3d GetPoint3dAt(int index) => Points[index];
    }

    public class Polyline3d : Entity
    {
        /// <summary>
        /// The type and closed arguments are dropped here, unlike the real Polyline3d, whose Closed
        /// property follows the closed argument.
        /// </summary>
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed) : base(vertices)
        {
        }
    }

    public class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";
        public readonly List<Entity> Entities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            Entities.Add(entity);
            entity.Number = Entities.Count;
            return new ObjectId(entity);
        }
    }

    public class BlockTable : DBObject
    {
        internal readonly BlockTableRecord ModelSpace = new BlockTableRecord();

        // Model space is the drawing's only block.
        public ObjectId this[string name] => new ObjectId(ModelSpace);
    }

    public class Database
    {
        readonly BlockTable blockTable = new BlockTable();
        public readonly TransactionManager TransactionManager = new TransactionManager();

        public ObjectId BlockTableId => new ObjectId(blockTable);

        public List<Entity> ModelSpace => blockTable.ModelSpace.Entities;
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Target;

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
        }

        /// <summary>
        /// Here changes stay even without Commit, unlike the real Transaction, whose Dispose aborts
        /// an uncommitted transaction.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase = new Database();
    }
}

namespace Bricscad.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel
    }

    public class PromptEntityResult
    {
        public PromptStatus Status;
        public ObjectId ObjectId;
    }

    public class PromptEntityOptions(string message)
    {
        internal readonly string Message = message;
        internal string RejectMessage;
        internal readonly List<Type> AllowedClasses = new List<Type>();

        public void SetRejectMessage(string message) => RejectMessage = message;

        /// <summary>
        /// exactMatch is ignored, and GetEntity accepts only exact types. No prior reject message
        /// is needed, unlike the real class, which throws unless SetRejectMessage came first and
        /// admits subclasses when exactMatch is false.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => AllowedClasses.Add(type);
    }

    public class Editor
    {
        /// <summary>
        /// The pick is an entity number read from the console, and an empty line cancels. With no
        /// allowed class nothing is accepted, while the real prompt then accepts any entity.
        /// </summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                Console.Write(options.Message);
                string line = Console.ReadLine();
                if (string.IsNullOrEmpty(line))
                    return new PromptEntityResult { Status = PromptStatus.Cancel };
                Entity entity = HostApplicationServices.WorkingDatabase.ModelSpace.Find(candidate => candidate.Number.ToString() == line);
                if (entity != null && options.AllowedClasses.Contains(entity.GetType()))
                    return new PromptEntityResult { ObjectId = new ObjectId(entity) };
                Console.WriteLine(options.RejectMessage);
            }
        }
    }
}

namespace Bricscad.ApplicationServices
{
    public static class Application
    {
        public static readonly DocumentCollection DocumentManager = new DocumentCollection();

        public static void ShowAlertDialog(string message) => Console.WriteLine(message);
    }

    public class DocumentCollection
    {
        public readonly Document MdiActiveDocument = new Document();
    }

    public class Document
    {
        public readonly Editor Editor = new Editor();
    }
}

namespace Bricscad.CivilTin
{
    public class CivilTinSurface(Point3dCollection corners) : Entity(corners)
    {
        public List<Point3dCollection> Drape(Point3dCollection points)
        {
            List<Point3dCollection> paths = new List<Point3dCollection> { new Point3dCollection() };
            foreach (Point3d point in points)
            {
                Point3d draped = point with { Z = ElevationAt(point) };
                if (double.IsNaN(draped.Z))
                    paths.Add(new Point3dCollection());
                else
                    paths[^1].Add(draped);
            }
            paths.RemoveAll(path => path.Count == 0);
            return paths;
        }

        double ElevationAt(Point3d p)
        {
            for (int i = 0; i + 2 < Points.Count; i += 3)
            {
                Point3d a = Points[i];
                Point3d b = Points[i + 1];
                Point3d c = Points[i + 2];
                double u = Area(p, b, c) / Area(a, b, c);
                double v = Area(a, p, c) / Area(a, b, c);
                if (u >= -1e-9 && v >= -1e-9 && u + v <= 1 + 1e-9)
                    return u * a.Z + v * b.Z + (1 - u - v) * c.Z;
            }
            return double.NaN;
        }

        static double Area(Point3d a, Point3d b, Point3d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
    }
}
