/*
 * Abstract base for editor shapes that join circuit elements, plus a factory that builds a
 * connection together with its input and output points. A connection's bounds, selection and hit
 * testing all come from its ConnectionPoints, which subclasses supply. Each connection also holds
 * a fitting model object, which ConnectionHelper may replace when the joined group changes.
 * CreateConnectionAt maps a menu choice to input and output counts. CreateMultiAt returns the new
 * connection first, followed by its points, with each point already linked back to it.
 */
namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using LanvaVan.Shared.Analysis.FitAndSimulation;

    [Serializable]
    public abstract class Connection : Shape
    {
        protected Connection()
        {
            // Each connection starts with its own empty model; once points are joined,
            // RemodelConnection swaps in one model shared by the whole joined group.
            Model = new LanvaVan.Shared.Analysis.FitAndSimulation.Connection();
        }
        public LanvaVan.Shared.Analysis.FitAndSimulation.Connection Model { get; set; }
        public enum ConnectionType
        {
            Serial,
            ParallelSplit,
            ParallelJoin,
            Multi,
        }

        /// <summary>
        /// Serial and Multi both give one input and one output; ParallelSplit gives one input and
        /// two outputs, ParallelJoin two inputs and one output. An unknown value yields an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<Shape> CreateConnectionAt(ConnectionType type, Point position)
        {
            switch (type)
            {
                case ConnectionType.Serial:
                    return CreateMultiAt(position, 1, 1);
                case ConnectionType.ParallelSplit:
                    return CreateMultiAt(position, 1, 2);
                case ConnectionType.ParallelJoin:
                    return CreateMultiAt(position, 2, 1);
                case ConnectionType.Multi:
                    return CreateMultiAt(position, 1, 1);
                default:
                    return new Shape[] { };
            }
        }
 
		/// <summary>
		/// Counts below 1 are raised to 1. Inputs sit in a column at x offset 0 and outputs in a
		/// column at x offset 30, spaced 50 apart, and the shorter column is pushed down by 25 per
		/// missing point to centre it. For 1 input and 2 outputs, the input lands at (0,25) and the
		/// outputs at (30,0) and (30,50).
		/// </summary>
		public static Shape[] CreateMultiAt(Point position, int nrOfInputs, int nrOfOutputs)
		{
			if(nrOfInputs < 1) nrOfInputs = 1;
			if(nrOfOutputs < 1) nrOfOutputs = 1;

			List<Shape> shapes = new List<Shape>();
			MultiConnection multi = new MultiConnection();
			shapes.Add(multi);
		
			// To ensure that the points are centered we offset the inputpoints 
			// If there are more outputs than inputs
			double nrInputOffset = nrOfOutputs > nrOfInputs ? ((nrOfOutputs - nrOfInputs)*25) : 0;
			for (int i = 0; i < nrOfInputs; i++)
			{
				ConnectionPoint cpInput = new ConnectionPoint(true);
				cpInput.Connection = multi;
				cpInput.Location = position + new Vector(0, i * 50 + nrInputOffset);
				multi.Inputs.Add(cpInput);
				shapes.Add(cpInput);
			}	

			// To ensure that the points are centered we offset the outputpoints 
			// If there are more inputs than outputs
			double nrOutputOffset = nrOfInputs > nrOfOutputs ? ((nrOfInputs - nrOfOutputs)*25): 0;
			for (int i = 0; i < nrOfOutputs; i++)
			{
				ConnectionPoint cpOutput = new ConnectionPoint(false);
				cpOutput.Connection = multi;
				cpOutput.Location =  position + new Vector(30, i * 50 + nrOutputOffset);
				multi.Outputs.Add(cpOutput);
				shapes.Add(cpOutput);
			} 

			return shapes.ToArray();
		}

        public abstract IEnumerable<ConnectionPoint> ConnectionPoints { get; }

        /// <summary>
        /// True when any point is joined to a point owned by another connection, not merely to an
        /// element.
        /// </summary>
        public bool HasConnectedConnection
        {
            get
            {
                foreach (ConnectionPoint cp in this.ConnectionPoints)
                {
                    if (cp.Connected != null && cp.Connected.Connection != null)
                    {
                        return true;
                    }
                } 
                return false;
            }
        }
        /// <summary>
        /// Union of the points' bounds; with no points it stays Rect.Empty.
        /// </summary>
        public override Rect Bounds
        {
            get 
            { 
                Rect bounds = System.Windows.Rect.Empty;
                foreach (ConnectionPoint cp in this.ConnectionPoints)
                {
                    bounds.Union(cp.Bounds);
                }
                return bounds;
            }
        }

        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // The equality check ends the recursion: each point passes the change back to this
                // connection, which by then already holds the new value.
                if (base.IsSelected != value)
                {
                    base.IsSelected = value; // Must come before setting the points, otherwise a endless loop

                    foreach (ConnectionPoint cp in this.ConnectionPoints)
                    {
                        cp.IsSelected = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first own point that accepts cp, or null if none does.
        /// </summary>
        public override ConnectionPoint CanConnect(ConnectionPoint cp)
        {
            foreach (ConnectionPoint item in this.ConnectionPoints)
            {
                if (item.CanConnect(cp) == item)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the first input point upstream; a connection without input points is its own
        /// root.
        /// </summary>
        public override Shape FindRoot()
        {
            var rootCandidates = ConnectionPoints.Where(cp => cp.IsInput);
            if (rootCandidates.Count() > 0)
                return rootCandidates.First().FindRoot();
            else
                return this;
        }
    }
}
