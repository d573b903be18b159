/*
 * A command prompts for a TIN surface and a polyline, drapes the polyline's vertices onto the
 * surface, and draws each returned point list as a red 3D polyline in model space. Control runs
 * from the command entry to TINDrapePoly, then to the surface's Drape call, then to
 * AddToModelSpace once per draped piece. AddToModelSpace starts its own transaction while the
 * caller's transaction is still open.
 */
using System;
using System.Collections.Generic;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Colors;
using Teigha.Runtime;
using Bricscad.EditorInput;
using Bricscad.ApplicationServices;
using BDB = Bricscad.CivilTin;
using Application = Bricscad.ApplicationServices.Application;


namespace TinDrapePoly
{
    public class TinSurfaceDrape
    {
        /// <summary>
        /// Typing TinDrapePoly at the command line runs this entry, which only delegates.
        /// </summary>
        [CommandMethod("TinDrapePoly")]
        public static void TinDrapePoly()
        {
            TINDrapePoly();
        }


        public static void TINDrapePoly()
        {

            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                // Get the entity
                PromptEntityOptions surfaceEntityOptions = new PromptEntityOptions("Select TIN Surface: ");
                surfaceEntityOptions.SetRejectMessage("Not a TIN surface!");
                // Passing true makes this an exact class match, so classes derived from the
                // surface type are rejected.
                surfaceEntityOptions.AddAllowedClass(typeof(BDB.CivilTinSurface), true);
                PromptEntityResult surfaceResult = editor.GetEntity(surfaceEntityOptions);


                // Both prompts run before either status is checked, so this prompt still appears
                // after the surface pick is cancelled.
                PromptEntityOptions plEntityOptions = new PromptEntityOptions("Select Polyline: ");
                plEntityOptions.SetRejectMessage("Not a Polyline!");
                plEntityOptions.AddAllowedClass(typeof(Polyline), true);
                PromptEntityResult plResult = editor.GetEntity(plEntityOptions);

                // If either pick fails, the command ends without a message.
                if (surfaceResult.Status == PromptStatus.OK && plResult.Status == PromptStatus.OK)
                {
                    Database db = HostApplicationServices.WorkingDatabase;
                    TransactionManager tm = db.TransactionManager;
                    using (Transaction transaction = tm.StartTransaction())
                    {
                        BDB.CivilTinSurface tinSurface = transaction.GetObject(surfaceResult.ObjectId, OpenMode.ForRead) as BDB.CivilTinSurface;
                        Polyline poly = transaction.GetObject(plResult.ObjectId, OpenMode.ForRead) as Polyline;
                        Point3dCollection pts = new Point3dCollection();

                        // If the cast fails, nothing is drawn, but the transaction still commits.
                        if (tinSurface != null)
                        {
                            // A closed polyline gets one extra point that repeats the first
                            // vertex. For example, 4 closed vertices give numPts 5, and i = 4 maps
                            // to 4 % 4 = 0.
                            int numPts = poly.NumberOfVertices + (poly.Closed ? 1 : 0);
                            for (int i = 0; i < numPts; i++)
                            {
                                pts.Add(poly.GetPoint3dAt(i % poly.NumberOfVertices));
                            }
                            // Each point collection returned by Drape becomes its own polyline.
                            List<Point3dCollection> pcs = tinSurface.Drape(pts);

                            foreach (Point3dCollection pc in pcs)
                            {
                                // The false argument leaves the polyline open, because closure
                                // already comes from the repeated first vertex.
                                Polyline3d newPL = new Polyline3d(Poly3dType.SimplePoly, pc, false);
                                newPL.ColorIndex = 1;
                                AddToModelSpace(new Entity[] { newPL });

                            }

                        }

                        transaction.Commit();
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Any failure ends in an alert that shows the message and the stack trace.
                Application.ShowAlertDialog(string.Format("\nError: {0}\nStackTrace: {1}", ex.Message, ex.StackTrace));
            }

        }

        /// <summary>
        /// Returns IDs in the same order as the entities it appends. Null entries are skipped, so
        /// the ID count can be smaller than the input.
        /// </summary>
        public static ObjectIdCollection AddToModelSpace(params Entity[] list)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            Database db = HostApplicationServices.WorkingDatabase;
            TransactionManager tm = db.TransactionManager;
            using (Transaction transaction = tm.StartTransaction())
            {
                BlockTable blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (blockTable == null)
                    throw new NullReferenceException("blockTable == null");
                BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                if (blockTableRecord == null)
                    throw new NullReferenceException("blockTableRecord == null");

                foreach (Entity item in list)
                {
                    if (item != null)
                    {
                        ids.Add( blockTableRecord.AppendEntity(item));
                        // Registers each new entity with the transaction, so it is saved when the
                        // transaction commits.
                        transaction.AddNewlyCreatedDBObject(item, true);
                    }
                }
                transaction.Commit();
            }

            return ids;
        }
    }
}
