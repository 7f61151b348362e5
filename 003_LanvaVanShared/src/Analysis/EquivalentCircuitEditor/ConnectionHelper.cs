/*
 * Static topology rules for the equivalent-circuit editor. Connections whose points are joined
 * directly to each other are treated as one group, found by a recursive walk. A join is allowed
 * only if it would not attach the same element twice to one group. After any change to a join,
 * RemodelConnection rebuilds the single fitting model the whole group shares and wires the group's
 * input and output elements to it.
 */
namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    using System.Collections.Generic;
    using System.Linq;

    internal class ConnectionHelper
    {
        #region Static
        /// <summary>
        /// Picks the overload by which side belongs to a connection; when neither point belongs to
        /// one, the join is allowed without further checks.
        /// </summary>
        public static bool CanConnect(ConnectionPoint left, ConnectionPoint right)
        {
            if (left.Connection != null)
            {
                if (right.Connection != null)
                {
                    return CanConnect(left.Connection, right.Connection);
                }
                return CanConnect(left.Connection, right.Element);
            }
            else if (right.Connection != null)
            {
                return CanConnect(left.Element, right.Connection);
            }
            return true;
        }
        /// <summary>
        /// Called from the ConnectionPoint.Connected setter after the link is updated, so the walk
        /// already sees the new topology. A new model replaces the old one on every connection in
        /// the group. Elements on input points feed the model, so their OutConnection is set to it;
        /// elements on output points take it as their InConnection.
        /// </summary>
        public static void RemodelConnection(Connection connection)
        {
            IEnumerable<Connection> connections = GetConnections(connection);
            IEnumerable<Element> inputElements = GetInputElements(connection);
            IEnumerable<Element> outputElements = GetOutputElements(connection);

            LanvaVan.Shared.Analysis.FitAndSimulation.Connection model = new LanvaVan.Shared.Analysis.FitAndSimulation.Connection();
            foreach (Connection con in connections)
            {
                con.Model = model;
            }

            foreach (Element ele in inputElements)
            {
                model.InElements.Add(ele.Model);
                ele.Model.OutConnection = model;
            }

            foreach (Element ele in outputElements)
            {
                model.OutElements.Add(ele.Model);
                ele.Model.InConnection = model;
            }
        }

        /// <summary>
        /// Two groups may merge only if they share no element; for example, an element already on
        /// group A cannot also be on group B when B is joined to A.
        /// </summary>
        private static bool CanConnect(Connection left, Connection right)
        {
            return GetElements(left).Intersect(GetElements(right)).Count() == 0;
        }
        /// <summary>
        /// An element may join a group only if it is not already attached to any point of that
        /// group.
        /// </summary>
        private static bool CanConnect(Element left, Connection right)
        {
            return !GetElements(right).Contains(left);
        }
        /// <summary>
        /// Same rule as the overload above, with the sides swapped.
        /// </summary>
        private static bool CanConnect(Connection left, Element right)
        {
            return !GetElements(left).Contains(right);
        }

        private static IEnumerable<Connection> GetConnections(Connection connection)
        {
            List<Connection> result = new List<Connection>();
            GetConnections(connection, result);
            return result;
        }
        /// <summary>
        /// The result list doubles as the visited set, so a cycle of joined connections ends the
        /// recursion instead of looping.
        /// </summary>
        private static void GetConnections(Connection connection, List<Connection> result)
        {
            if (result.Contains(connection))
            {
                return;
            }
            result.Add(connection);
            foreach (ConnectionPoint cp in connection.ConnectionPoints)
            {
                if (cp.Connected != null && cp.Connected.Connection != null)
                {
                    GetConnections(cp.Connected.Connection, result);
                }
            }
        }
        /// <summary>
        /// Collects the elements attached to any point of any connection in the group; with no
        /// Distinct, an element attached at two points appears twice.
        /// </summary>
        private static IEnumerable<Element> GetElements(Connection connection)
        {
            return GetConnections(connection)
                .SelectMany(c =>
                    c.ConnectionPoints, (c, cp) => new { c, cp })
                        .Where(pair => pair.cp.Connected != null && pair.cp.Connected.Element != null)
                        .Select(pair => pair.cp.Connected.Element);
        }
        /// <summary>
        /// Same walk, keeping only elements on input points; GetOutputElements below keeps those on
        /// output points.
        /// </summary>
        private static IEnumerable<Element> GetInputElements(Connection connection)
        {
            return GetConnections(connection)
                .SelectMany(c =>
                    c.ConnectionPoints, (c, cp) => new { c, cp })
                        .Where(pair => pair.cp.IsInput && pair.cp.Connected != null && pair.cp.Connected.Element != null)
                        .Select(pair => pair.cp.Connected.Element);
        }
        private static IEnumerable<Element> GetOutputElements(Connection connection)
        {
            return GetConnections(connection)
                .SelectMany(c =>
                    c.ConnectionPoints, (c, cp) => new { c, cp })
                        .Where(pair => !pair.cp.IsInput && pair.cp.Connected != null && pair.cp.Connected.Element != null)
                        .Select(pair => pair.cp.Connected.Element);
        }
        #endregion Static
    }
}
