/*
 * Hosts an equivalent-circuit diagram as a WPF control: it holds the shapes, draws them, and turns
 * mouse and keyboard input into selecting, dragging, snapping and connecting. OnMouseDown picks a
 * DrawingState, OnMouseMove advances it and OnMouseUp finishes it and returns to Idle. _mouseDown
 * is the anchor that the drag steps move along. Selection lives in two places that must agree:
 * each shape's IsSelected flag and the _selection rectangle, which the selection helpers rebuild
 * together before raising SelectionChanged. The diagram is also converted to and from a circuit
 * description string through FitAndSimulation connection models, and copied and pasted through a
 * private list mirrored to the system clipboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using LanvaVan.Utils;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    internal class Drawing : Control
    {
        public Drawing()
        {
            // _selection starts as Rect.Empty; much of the code treats an empty rectangle as
            // "nothing selected".
            _shapes = new List<Shape>();
            _selection = new RectangleGeometry(Rect.Empty);
            FocusVisualStyle = null; // no dotted-line around control when focused
        }

        /// <summary>
        /// The getter hands out the live list, so a caller's Shapes.Add skips the ShapeMoved
        /// subscription; the Add and Insert methods subscribe before adding for that reason.
        /// </summary>
        public ICollection<Shape> Shapes
        {
            get { return _shapes; }
            set
            {
                // Old shapes are unsubscribed first so they stop resizing this control once
                // replaced.
                foreach (Shape shape in _shapes)
                    shape.ShapeMoved -= ShapeMoved;

                _shapes.Clear();
                foreach (Shape newShape in value)
                {
                    _shapes.Add(newShape);
                    newShape.ShapeMoved += ShapeMoved;
                    // Calling the handler directly grows Width and Height to fit each new shape,
                    // even one that never moves.
                    ShapeMoved(newShape, EventArgs.Empty);
                }
                InvalidateVisual();
            }
        }

        public ICollection<Shape> Selection
        {
            // Returns a new list built on each call, so changing it doesn't change the selection.
            get { return _shapes.Where(shape => shape.IsSelected).ToList(); }
            set
            {
                // SelectionChanged fires once for the clear and once for each added shape.
                DeselectAllShapes();
                foreach (Shape shape in value)
                    AddToSelection(shape);
            }
        }

        public ICollection<Element> SelectedElements
        {
            get
            {
                return
                    _shapes.Where(shape => shape is Element && shape.IsSelected)
                        .Select(shape => (Element) shape)
                        .ToList();
            }
        }

        public bool IsClipboardFilled
        {
            get
            {
                // The system clipboard is only read while _clipboard is null; once Copy or an
                // earlier read fills it, that list is used from then on. Data of any other type
                // gives null through the "as" cast.
                if (_clipboard == null)
                {
                    IDataObject dataObject = Clipboard.GetDataObject();
                    if ((dataObject != null) && dataObject.GetDataPresent(DataFormats.Serializable))
                        _clipboard = dataObject.GetData(DataFormats.Serializable) as List<Shape>;
                }
                return (_clipboard != null) && (_clipboard.Count > 0);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A half-pixel guideline makes the one-pixel dashed selection border and shape lines
            // land on whole device pixels instead of blurring across two.
            var guidelines = new GuidelineSet(new[] {0.5}, new[] {0.5});

            drawingContext.PushGuidelineSet(guidelines);

            var backgroundRect = new Rect(0, 0, ActualWidth, ActualHeight);
            // Draw order matters: background first, then the dashed selection rectangle, then the
            // shapes on top.
            drawingContext.DrawRectangle(Brushes.White, null, backgroundRect);

            var selectionPen = new Pen(Brushes.Black, 1.0);
            selectionPen.DashStyle = new DashStyle {Dashes = new DoubleCollection {4.0, 4.0}};
            drawingContext.DrawGeometry(null, selectionPen, _selection);

            foreach (Shape shape in Shapes)
                shape.OnRender(drawingContext);

            // Pops the guideline set pushed above, so the base rendering isn't affected by it.
            drawingContext.Pop();

            base.OnRender(drawingContext);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();
            // Capturing the mouse keeps move and up events coming while a drag leaves the control;
            // OnMouseUp releases it.
            CaptureMouse();

            _mouseDown = e.GetPosition(this);
            _mouseMoved = false;

            // Deferred query read by every Count() and First() below. Hits are ordered output
            // connection points (0), then input connection points (1), then other shapes (2).
            // Where an element and one of its connection points overlap, the connection point
            // wins, so a click there grabs the point.
            IEnumerable<Shape> clickedShapes = Shapes
                .Select(shape => new {shape, cp = shape as ConnectionPoint})
                .Where(c => c.shape.ContainsPoint(_mouseDown))
                .OrderBy(c => (c.cp != null) ? ((!c.cp.IsInput) ? 0 : 1) : 2)
                .Select(c => c.shape);

            if (e.ChangedButton == MouseButton.Left)
            {
                // Ctrl+click toggles the top-ranked hit and starts no drag, so _state stays Idle.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && clickedShapes.Count() > 0)
                {
                    // Ctrl+click on shape > add/remove to/from selection
                    Shape clickedShape = clickedShapes.First();
                    if (clickedShape.IsSelected)
                        RemoveFromSelection(clickedShape);
                    else
                        AddToSelection(clickedShape);
                }
                else if (_selection.Rect.Contains(_mouseDown))
                {
                    // Start dragging selection
                    StartDraggingSelection();
                }
                else
                {
                    // Click outside selection > clear selection
                    if (_selection.Rect != Rect.Empty)
                        DeselectAllShapes();
                    // Click on shape > start dragging single shape
                    if (clickedShapes.Count() > 0)
                        StartDraggingShape(clickedShapes.First());
                        // Click outside shape and selection > start creating selection
                    else
                        StartCreatingSelection();
                }
            }

            // ContextMenu is set before the base handler runs, so the menu WPF opens for this
            // right-click fits what was hit: selection, element, connection or empty canvas.
            if (e.ChangedButton == MouseButton.Right)
            {
                if (_selection.Rect.Contains(_mouseDown))
                {
                    var menu = new SelectionContextMenu(this);
                    ContextMenu = menu;

                    // Right click in selection > Selection ContextMenu
                }
                else
                {
                    // Right click outside selection > clear selection
                    if (_selection.Rect != Rect.Empty)
                        DeselectAllShapes();
                    if (clickedShapes.Count() > 0)
                    {
                        var element = clickedShapes.First() as Element;
                        var multiConnection = clickedShapes.First() as MultiConnection;

                        if (element != null)
                        {
                            var menu = new ElementContextMenu(this, element);
                            ContextMenu = menu;

                            // Right click in element > Element ContextMenu
                        }
                        else if (multiConnection != null)
                        {
                            var menu = new ConnectionContextMenu(this, multiConnection);
                            ContextMenu = menu;

                            // Right click in connection > Connection ContextMenu
                        }
                        else
                        {
                            // A hit shape that is neither an Element nor a MultiConnection clears
                            // the menu, so no menu opens.
                            ContextMenu = null;
                        }
                    }
                    else
                    {
                        var menu = new DrawingContextMenu(this, _mouseDown);
                        ContextMenu = menu;

                        // Right Click in Drawing without Shapes > Drawing Context Menu
                    }
                }
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            // Any move marks the gesture as a drag; EndDraggingShape treats a press and release
            // without this as a plain click.
            _mouseMoved = true;

            switch (_state)
            {
                case DrawingState.CreatingSelection:
                    CreateSelection(point);
                    break;
                case DrawingState.DraggingShape:
                    DragShape(point);
                    break;
                case DrawingState.DraggingSelection:
                    DragSelection(point);
                    break;
                case DrawingState.Idle:
                    // While idle, the cursor shows SizeAll over anything that can be dragged.
                    if ((_shapes.Where(shape => shape.ContainsPoint(point)).Count() > 0) || _selection.Rect.Contains(point))
                        Cursor = Cursors.SizeAll;
                    else
                        Cursor = Cursors.Arrow;
                    break;
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();

            switch (_state)
            {
                case DrawingState.CreatingSelection:
                    EndCreatingSelection();
                    break;
                case DrawingState.DraggingShape:
                    EndDraggingShape();
                    break;
                case DrawingState.DraggingSelection:
                    EndDraggingSelection();
                    break;
            }

            // Every mouse-up ends the gesture, whatever state it was in.
            _state = DrawingState.Idle;
            base.OnMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteSelection();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                // Arrow keys nudge the selection 10 units with snapping on, so a connection point
                // can join a nearby partner.
                MoveSelection(new Vector(-10, 0), true);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                MoveSelection(new Vector(0, -10), true);
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                MoveSelection(new Vector(+10, 0), true);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                MoveSelection(new Vector(0, +10), true);
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        private void StartDraggingShape(Shape shape)
        {
            _state = DrawingState.DraggingShape;
            Cursor = Cursors.Cross;
            _draggingShape = shape;

            // Disconnect Shape if connected
            var cp = _draggingShape as ConnectionPoint;
            // Grabbing a connected connection point breaks the link on both sides, so it can be
            // pulled free.
            if ((cp != null) && (cp.Connected != null))
            {
                cp.Connected.Connected = null;
                cp.Connected = null;
            }
        }

        private void DragShape(Point point)
        {
            // The offset is measured from the last anchor, not from where the press started, so
            // each move applies only the new step.
            Vector offset = point - _mouseDown;
            offset = _draggingShape.CanMove(_draggingShape, offset);
            _draggingShape.Move(_draggingShape, offset);

            IEnumerable<ConnectionPoint> connectionPoints =
                Shapes.Where(shape => shape is ConnectionPoint && (shape != _draggingShape))
                    .Select(shape => (ConnectionPoint) shape);

            // For every other connection point the dragged shape can connect to, the shape is
            // pulled onto it by the gap, limited by CanMove. Example: the mouse moves 5 right and
            // a partner is 3 units further on, so the shape moves 8 and offset becomes 8.
            foreach (ConnectionPoint cp2 in connectionPoints)
            {
                ConnectionPoint cp1 = _draggingShape.CanConnect(cp2);
                if (cp1 != null)
                {
                    Vector delta = cp2.Location - cp1.Location;
                    delta = _draggingShape.CanMove(cp1, delta);
                    _draggingShape.Move(_draggingShape, delta);
                    offset += delta;
                }
            }

            // The anchor advances by the distance the shape really moved, so clamping and snapping
            // don't build up a gap between pointer and shape.
            _mouseDown += offset;
        }

        private void EndDraggingShape()
        {
            // Links are made only after a real drag. A press without movement selects the shape
            // instead.
            if (_mouseMoved)
            {
                IEnumerable<ConnectionPoint> connectionPoints =
                    Shapes.Where(shape => shape is ConnectionPoint && (shape != _draggingShape))
                        .Select(shape => (ConnectionPoint) shape);

                foreach (ConnectionPoint cp2 in connectionPoints)
                {
                    ConnectionPoint cp1 = _draggingShape.CanConnect(cp2);
                    if (cp1 != null)
                    {
                        // Links are set in both directions, matching how StartDraggingShape and
                        // the snap in MoveSelection set and clear them.
                        cp2.Connected = cp1;
                        cp1.Connected = cp2;
                    }
                }
            }
            else
            {
                AddToSelection(_draggingShape);
            }

            _draggingShape = null;
            Cursor = Cursors.SizeAll;
        }

        private void StartDraggingSelection()
        {
            _state = DrawingState.DraggingSelection;
            Cursor = Cursors.Cross;
        }

        private void DragSelection(Point point)
        {
            Vector offset = point - _mouseDown;
            // Like DragShape, the anchor follows the distance MoveSelection reports, snap pull
            // included.
            offset = MoveSelection(offset, true);
            _mouseDown += offset;
        }

        private Vector MoveSelection(Vector offset, bool snap)
        {
            // Each selected shape may shrink the offset in turn, so the final offset suits all of
            // them. The rectangle and the shapes then move by that same value and stay aligned.
            if (!_selection.Rect.IsEmpty)
            {
                foreach (Shape shape in _shapes)
                {
                    if (shape.IsSelected)
                        offset = shape.CanMove(shape, offset);
                }

                Rect r = _selection.Rect;
                r.Offset(offset);
                _selection.Rect = r;

                foreach (Shape shape in _shapes)
                {
                    if (shape.IsSelected)
                        shape.Move(shape, offset);
                }
            }
            // Snapping pairs selected connection points with any connection point they can connect
            // to. Only the first pair is used, and the group moves by the gap between them.
            if (snap)
            {
                IEnumerable<ConnectionPoint> connectionPoints = _shapes.OfType<ConnectionPoint>();

                IEnumerable<Tuple<ConnectionPoint, ConnectionPoint>> snapPairs =
                    connectionPoints
                        .Where(cp => cp.IsSelected)
                        .SelectMany(cp1 => connectionPoints, (cp1, cp2) => new {cp1, cp2})
                        .Where(pair => pair.cp1.CanConnect(pair.cp2) != null)
                        .Select(pair => Tuple.Create(pair.cp1, pair.cp2));
                if (snapPairs.Count() > 0)
                {
                    ConnectionPoint from = snapPairs.First().Item1;
                    ConnectionPoint to = snapPairs.First().Item2;
                    Vector delta = to.Location - from.Location;
                    // The inner call has snapping off, which keeps the recursion to one level; its
                    // offset is added so callers see the whole move.
                    offset += MoveSelection(delta, false);

                    from.Connected = to;
                    to.Connected = from;
                }
            }

            // Returns the move actually applied, which may differ from the request after clamping
            // and snapping.
            return offset;
        }

        private void EndDraggingSelection()
        {
            Cursor = Cursors.SizeAll;
        }

        private void StartCreatingSelection()
        {
            // The rubber band starts as a zero-size rectangle at the press point.
            _selection.Rect = new Rect(_mouseDown, _mouseDown);
            _state = DrawingState.CreatingSelection;
        }

        private void CreateSelection(Point point)
        {
            // A Rect built from two points normalizes itself, so dragging up or left works too.
            _selection.Rect = new Rect(_mouseDown, point);
        }

        private void EndCreatingSelection()
        {
            // Connection points are skipped and a shape counts only if its bounds lie wholly
            // inside the band. ToList below snapshots the hits, because AddToSelection rewrites
            // _selection.Rect, which this deferred query reads.
            IEnumerable<Shape> selection =
                _shapes.Where(shape => (!(shape is ConnectionPoint)) && _selection.Rect.Contains(shape.Bounds));
            if (selection.Count() > 0)
            {
                foreach (Shape shape in selection.ToList())
                    AddToSelection(shape);
            }
            else
                _selection.Rect = Rect.Empty;
        }

        private void AddToSelection(Shape shapeToAdd)
        {
            shapeToAdd.IsSelected = true;

            // The rectangle is rebuilt from all selected shapes, then grown by 2 on each side.
            // Example: bounds (10,10) to (30,30) become (8,8) to (32,32).
            var newSelection = Rect.Empty;
            foreach (Shape shape in _shapes)
            {
                if (shape.IsSelected)
                    newSelection.Union(shape.Bounds);
            }
            // No empty check is needed here, since the union includes the shape just selected.
            newSelection.Inflate(2.0, 2.0);
            _selection.Rect = newSelection;

            OnSelectionChanged();
        }

        private void RemoveFromSelection(Shape shapeToRemove)
        {
            shapeToRemove.IsSelected = false;

            var newSelection = Rect.Empty;
            foreach (Shape shape in _shapes)
            {
                if (shape.IsSelected)
                    newSelection.Union(shape.Bounds);
            }
            // If nothing stays selected the union is empty; the guard skips inflating it and
            // leaves the selection rectangle empty.
            if (newSelection != Rect.Empty)
                newSelection.Inflate(2.0, 2.0);
            _selection.Rect = newSelection;

            OnSelectionChanged();
        }

        public void SelectAllShapes()
        {
            foreach (Shape shape in _shapes)
                shape.IsSelected = true;

            var newSelection = Rect.Empty;
            foreach (Shape shape in _shapes)
            {
                if (shape.IsSelected)
                    newSelection.Union(shape.Bounds);
            }
            // With no shapes at all the union stays empty and is stored as is.
            if (newSelection != Rect.Empty)
                newSelection.Inflate(2.0, 2.0);
            _selection.Rect = newSelection;

            OnSelectionChanged();
        }

        public void DeselectAllShapes()
        {
            foreach (Shape shape in _shapes)
                shape.IsSelected = false;

            // Clearing the rectangle keeps it in step with the flags, so a later click is no
            // longer treated as inside a selection.
            _selection.Rect = Rect.Empty;

            OnSelectionChanged();
        }

        public Element AddElement(Element.ElementType elementType, Point point)
        {
            // The element may come with extra shapes, such as its connection points; all are
            // subscribed and added, but only the first Element among them is returned, or null.
            IEnumerable<Shape> elementShapes = Element.CreateElementAt(elementType, point);
            foreach (Shape elementShape in elementShapes)
            {
                elementShape.ShapeMoved += ShapeMoved;
                Shapes.Add(elementShape);
                ShapeMoved(elementShape, EventArgs.Empty);
            }

            InvalidateVisual();
            return elementShapes.Where(shape => shape is Element).Select(shape => (Element) shape).FirstOrDefault();
        }

        public void AddConnection(Connection.ConnectionType connectionType, Point point)
        {
            IEnumerable<Shape> connectionShapes = Connection.CreateConnectionAt(connectionType, point);
            foreach (Shape connectionShape in connectionShapes)
            {
                connectionShape.ShapeMoved += ShapeMoved;
                Shapes.Add(connectionShape);
                ShapeMoved(connectionShape, EventArgs.Empty);
            }

            InvalidateVisual();
        }

        public MultiConnection AddConnection(Point position, int nrOfInputs, int nrOfOutputs)
        {
            // The first created shape is returned as a MultiConnection, or null if it isn't one.
            Shape[] connectionShapes = Connection.CreateMultiAt(position, nrOfInputs, nrOfOutputs);
            foreach (Shape connectionShape in connectionShapes)
            {
                connectionShape.ShapeMoved += ShapeMoved;
                Shapes.Add(connectionShape);
                ShapeMoved(connectionShape, EventArgs.Empty);
            }

            InvalidateVisual();

            return connectionShapes[0] as MultiConnection;
        }

        public void ClearCircuit()
        {
            // Deselecting first raises SelectionChanged. The Shapes setter then unsubscribes every
            // shape and empties the list.
            DeselectAllShapes();
            Shapes = new Shape[] {};
        }

        private void DeleteSelection()
        {
            // ToList snapshots the selected shapes, since the loop removes from the list it would
            // otherwise be enumerating. BeforeDelete runs on each shape before it leaves the list.
            foreach (Shape shape in _shapes.Where(shape => shape.IsSelected).ToList())
            {
                shape.BeforeDelete();
                Shapes.Remove(shape);
            }
            _selection.Rect = Rect.Empty;

            OnSelectionChanged();
            InvalidateVisual();
        }

        /// <summary>
        /// Grows the control so the shape's right and bottom edges stay inside it; the size only
        /// ever grows.
        /// </summary>
        private void ShapeMoved(object sender, EventArgs e)
        {
            var shape = sender as Shape;
            if (shape != null)
            {
                if (shape.Bounds.Right > Width)
                    Width = shape.Bounds.Right;
                if (shape.Bounds.Bottom > Height)
                    Height = shape.Bounds.Bottom;
            }
        }

        public event EventHandler SelectionChanged;

        protected void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        public event EventHandler ClipboardChanged;

        protected void OnClipboardChanged()
        {
            if (ClipboardChanged != null)
                ClipboardChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Throws InvalidOperationException for a circuit that fails Validate.
        /// </summary>
        public string GenerateCDC()
        {
            if (!Validate())
                throw new InvalidOperationException("Invalid circuit.");

            // FindRoot starts from any shape. A root Element is wrapped in a new Connection whose
            // OutElements holds its model, so both root kinds end up as a Connection model.
            Shape root = _shapes.First().FindRoot();
            FitAndSimulation.Connection model = null;
            var connection = root as Connection;
            if (connection != null)
                model = connection.Model;

            var element = root as Element;
            if (element != null)
            {
                model = new FitAndSimulation.Connection();
                model.OutElements.Add(element.Model);
            }

            model = model.Clone();
            // The string is built from model.Clone(), not from the model the shapes hold.
            return model.BuildStringRepresentation();
        }

        public void GenerateCircuit(string cdc)
        {
            // Brackets are added unless the string already starts and ends with them. Example:
            // "abc" becomes "[abc]", and "[abc" becomes "[[abc]".
            if (!cdc.StartsWith("[") || !cdc.EndsWith("]"))
                cdc = "[" + cdc + "]";

            List<FitAndSimulation.Connection> connections = CircuitDescription.Create(cdc).ResolveCircuit();
            ClearCircuit();
            // Only the first resolved connection is drawn; the old shapes are cleared first and
            // the result is centered afterwards.
            DrawingGenerator.GenerateDrawing(this, connections[0]);
            CenterDrawing();
        }

        /// <summary>
        /// A circuit passes only with exactly two open connection points, no loop among its
        /// connection models, and, when it has more than one element, a model that Reduce can bring
        /// down completely.
        /// </summary>
        public bool Validate()
        {
            //
            // Two unconnected connection points?
            //
            int nrOfUnconnectedConnectionPoints =
                _shapes.Select(shape => new {shape, cp = shape as ConnectionPoint})
                    .Where(c => (c.cp != null) && (c.cp.Connected == null))
                    .Select(c => c.cp)
                    .Count();
            // Two open points are the circuit's two ends. One more dangling point, or a missing
            // end, fails the check.
            if (nrOfUnconnectedConnectionPoints != 2)
                return false;

            //
            // Loops?
            //
            Shape root = _shapes.First().FindRoot();
            // The model is found the same way as in GenerateCDC: a root Element is wrapped in a
            // new Connection.
            FitAndSimulation.Connection model = null;
            var connection = root as Connection;
            if (connection != null)
                model = connection.Model;

            var element = root as Element;
            if (element != null)
            {
                model = new FitAndSimulation.Connection();
                model.OutElements.Add(element.Model);
            }
            if (DetectLoops(model))
                return false;

            //
            // Unreducable elements?
            //
            int nrOfElements = _shapes.Where(shape => shape is Element).Count();

            // Reduce runs on a clone until it reports no more change; a single element passes
            // whatever the result.
            FitAndSimulation.Connection reducedModel = model.Clone();
            while (reducedModel.Reduce()) ;
            bool reducedCompletely = reducedModel.IsReducedCompletely;

            if ((nrOfElements > 1) && (!reducedCompletely))
                return false;

            return true;
        }

        /// <summary>
        /// Gathers every connection reachable from this one's output elements, widening the set
        /// until a round adds nothing new. Reaching the start connection again means a loop;
        /// otherwise each next connection is checked in turn.
        /// </summary>
        private bool DetectLoops(FitAndSimulation.Connection connection)
        {
            int nrOfConnectionsLastRound = 0;
            List<FitAndSimulation.Connection> allConnections =
                connection.OutElements.Select(el => el.OutConnection).Distinct().ToList();
            while (allConnections.Count > nrOfConnectionsLastRound)
            {
                nrOfConnectionsLastRound = allConnections.Count;
                allConnections.AddRange(allConnections.SelectMany(c => c.OutElements)
                    .Select(el => el.OutConnection).ToList());
                allConnections = allConnections.Distinct().ToList();
            }

            if (allConnections.Contains(connection))
                return true;

            return connection.OutElements.Select(el => el.OutConnection).Any(c => DetectLoops(c));
        }

        public void CenterDrawing()
        {
            var bounds = Rect.Empty;
            foreach (Shape shape in _shapes)
                bounds.Union(shape.Bounds);

            // Places the shapes' combined bounds in the middle of the control. Example: Width 400,
            // bounds 100 wide at x 10 gives x 150 and a horizontal offset of 140.
            double x = Math.Round((Width - bounds.Width)/2);
            double y = Math.Round((Height - bounds.Height)/2);
            Vector offset = new Point(x, y) - bounds.Location;

            // The selection rectangle moves by the same offset so it stays around the selected
            // shapes.
            if (_selection.Rect != Rect.Empty)
            {
                Rect r = _selection.Rect;
                r.Offset(offset);
                _selection.Rect = r;
            }

            // Location is set directly, so CanMove limits and snapping don't apply here.
            foreach (Shape shape in _shapes)
                shape.Location += offset;

            InvalidateVisual();
        }

        public void Copy()
        {
            // The whole list is cloned, then the unselected clones are removed, each after
            // BeforeDelete. The list is put on the system clipboard and ClipboardChanged is
            // raised.
            _clipboard = _shapes.Clone();
            foreach (Shape shape in _clipboard.Where(shape => !shape.IsSelected).ToList())
            {
                shape.BeforeDelete();
                _clipboard.Remove(shape);
            }
            Clipboard.SetDataObject(new DrawingDataObject(_clipboard));
            OnClipboardChanged();
        }

        public void Cut()
        {
            // Copy runs first, so the selection is on the clipboard before DeleteSelection clears
            // it.
            Copy();
            DeleteSelection();
        }

        public void Paste()
        {
            Paste(new Point(0, 0));
        }

        public void Paste(Point position)
        {
            // The inserted shapes come from _clipboard.Clone(), not from _clipboard, which stays
            // ready for later pastes.
            List<Shape> clipboardClone = _clipboard.Clone();
            InsertShapes(position, clipboardClone);
        }

        public void InsertShapes(ICollection<Shape> shapes)
        {
            InsertShapes(new Point(0, 0), shapes);
        }

        /// <summary>
        /// The group is shifted so its combined top-left lands on position. Example: bounds from
        /// (50,40) pasted at (0,0) move every shape by (-50,-40).
        /// </summary>
        public void InsertShapes(Point position, ICollection<Shape> shapes)
        {
            // Old selection is cleared first, so afterwards only the inserted shapes are selected.
            DeselectAllShapes();

            var unionRect = Rect.Empty;
            foreach (Shape shape in shapes)
                unionRect.Union(shape.Bounds);

            Vector pasteDelta = position - unionRect.TopLeft;

            foreach (Shape shape in shapes)
                shape.Location += pasteDelta;

            foreach (Shape shape in shapes)
            {
                shape.ShapeMoved += ShapeMoved;
                Shapes.Add(shape);
                ShapeMoved(shape, EventArgs.Empty);
                // Selecting each shape as it is added leaves the selection rectangle around the
                // whole inserted group.
                AddToSelection(shape);
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Idle between gestures; the other states last from mouse-down to mouse-up and choose what
        /// OnMouseMove and OnMouseUp do.
        /// </summary>
        private enum DrawingState
        {
            Idle,
            CreatingSelection,
            DraggingSelection,
            DraggingShape
        }

        private DrawingState _state;
        /// <summary>
        /// The shape a single-shape drag moves; set at drag start and cleared in EndDraggingShape.
        /// </summary>
        private Shape _draggingShape;
        private readonly List<Shape> _shapes;
        /// <summary>
        /// Private clipboard copy. Copy sets it, IsClipboardFilled may load it from the system
        /// clipboard, and Paste clones it.
        /// </summary>
        private List<Shape> _clipboard;
        /// <summary>
        /// Dashed rectangle drawn by OnRender. It is either the rubber band being dragged or the
        /// bounds of the selection grown by 2.
        /// </summary>
        private readonly RectangleGeometry _selection;
        /// <summary>
        /// Drag anchor: the press point, moved on by every applied offset.
        /// </summary>
        private Point _mouseDown;
        /// <summary>
        /// True once the mouse moves after a press; reset on each press.
        /// </summary>
        private bool _mouseMoved;
    }
}
