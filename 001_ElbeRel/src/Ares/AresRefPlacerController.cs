using System;
using System.Collections.Generic;
using System.Globalization;
using ElbeRel.Relative;
using ElbeRel.Utils;
using Teigha.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Geometry;

namespace ElbeRel.Ares
{
    /// <summary>
    /// The reference placer's drawing side: picks the reference (objects or a point) and the objects
    /// to move, moves them by <see cref="ReferencePlacer"/> with the window's anchors, gap and axis
    /// mode, and moves them back to where they were selected until the placement is accepted.
    /// </summary>
    public class AresRefPlacerController
    {
        private readonly Document _doc;
        private RelRect? _reference;
        private readonly List<ObjectId> _movees = new List<ObjectId>();
        private double _movedX, _movedY;   // displacement since the movees were selected or last accepted

        public AresRefPlacerController(Document doc) { _doc = doc; }

        public void SelectReference(RefPlacerForm form)
        {
            if (form.PointAsReference)
            {
                PromptPointResult p = _doc.Editor.GetPoint("\nReference point: ");
                if (p.Status != PromptStatus.OK) return;
                _reference = new RelRect(p.Value.X, p.Value.Y, 0, 0);
            }
            else
            {
                List<ObjectId> ids = Select("\nSelect reference objects: ");
                if (ids.Count == 0) return;
                _reference = Box(ids);
            }
            form.SetStatus("Reference set.");
            if (form.CapDynamic) Evaluate(form, true);
        }

        public void SelectMovees(RefPlacerForm form)
        {
            List<ObjectId> ids = Select("\nSelect objects to move: ");
            if (ids.Count == 0) return;
            _movees.Clear();
            _movees.AddRange(ids);
            _movedX = _movedY = 0;
            form.SetStatus(ids.Count + " object(s) to move.");
            if (form.CapDynamic) Evaluate(form, true);
        }

        /// <summary>Places the movees by the window's parameters; <paramref name="move"/> false only reports the displacement.</summary>
        public void Evaluate(RefPlacerForm form, bool move)
        {
            if (_reference == null || _movees.Count == 0)
            {
                form.SetStatus("Select the reference and the objects to move.");
                return;
            }
            RelRect current = Box(_movees);
            RelRect placed = ReferencePlacer.Place(_reference.Value, current, form.RefAnchor, form.MoveAnchor,
                form.GapEnabled ? form.GapValue : 0, form.UseOpposite,
                onlyVertical: form.AxisMode == RefPlacerAxis.OnlyY, onlyHorizontal: form.AxisMode == RefPlacerAxis.OnlyX);
            double dx = placed.X - current.X, dy = placed.Y - current.Y;
            if (move) Move(dx, dy);
            form.SetStatus(string.Format(CultureInfo.InvariantCulture, "{0} by {1:0.###}, {2:0.###}", move ? "Moved" : "Move", dx, dy));
        }

        /// <summary>Keeps the placement: the movees are released and stay where they are.</summary>
        public void Accept(RefPlacerForm form)
        {
            _movees.Clear();
            _movedX = _movedY = 0;
            form.SetStatus("Placement accepted.");
        }

        /// <summary>Moves the movees back and forgets the reference and the movees.</summary>
        public void Reset(RefPlacerForm form)
        {
            MoveBackToInitial(form);
            _movees.Clear();
            _reference = null;
            form.SetStatus("Reset.");
        }

        public void MoveBackToInitial(RefPlacerForm form)
        {
            if (_movedX == 0 && _movedY == 0) return;
            Move(-_movedX, -_movedY);
            form.SetStatus("Moved back.");
        }

        private List<ObjectId> Select(string message)
        {
            PromptSelectionResult r = _doc.Editor.GetSelection(new PromptSelectionOptions { MessageForAdding = message });
            return r.Status == PromptStatus.OK ? new List<ObjectId>(r.Value.GetObjectIds()) : new List<ObjectId>();
        }

        /// <summary>The box around the entities' extents (erased ones left out).</summary>
        private RelRect Box(IEnumerable<ObjectId> ids)
        {
            List<RelRect> boxes = new List<RelRect>();
            using (_doc.LockDocument())
            using (Transaction tr = _doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    if (id.IsErased || !(tr.GetObject(id, OpenMode.ForRead) is Entity ent)) continue;
                    Extents3d e = ent.GeometricExtents;
                    boxes.Add(new RelRect(e.MinPoint.X, e.MinPoint.Y, e.MaxPoint.X - e.MinPoint.X, e.MaxPoint.Y - e.MinPoint.Y));
                }
                tr.Commit();
            }
            return RelRect.CombinedBBox(boxes);
        }

        private void Move(double dx, double dy)
        {
            if (dx == 0 && dy == 0) return;
            Matrix3d m = Matrix3d.Displacement(new Vector3d(dx, dy, 0));
            using (_doc.LockDocument())
            using (Transaction tr = _doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in _movees)
                    if (!id.IsErased) ((Entity)tr.GetObject(id, OpenMode.ForWrite)).TransformBy(m);
                tr.Commit();
            }
            _movedX += dx;
            _movedY += dy;
        }
    }
}
