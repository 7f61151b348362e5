/*
 * Exercises SCPI command trees through a scripted IScpiCommunication that records every string
 * sent and answers with a fixed reply. A command gets its Parent when it is added to another
 * command's ScpiCommands, whose InsertComplete and RemoveComplete events report changes. Executing
 * a command writes its colon-joined path, without the root, followed by any parameters and a
 * newline. A query's reply is split at commas into response parameters. ScpiEngine.IsConnected is
 * also checked against a scripted answer, a timeout answer and no answer, and a tree node is
 * checked to follow removals.
 */
using System.Collections.Generic;
using LanvaVan.Scpi;
using LanvaVan.Scpi.ScpiViews;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using Xunit;

namespace Tests.Utils
{
    /// <summary>SCPI command trees: the collection events that give a command its parent, and the query round trip.</summary>
    public class ScpiCommandTests
    {
        /// <summary>Keeps what is written and answers queries with a set reply.</summary>
        private class ScriptedInstrument : IScpiCommunication
        {
            /// <summary>
            /// Writes and queries are both recorded here in order, which lets tests assert on the
            /// exact strings sent.
            /// </summary>
            public readonly List<string> Written = new List<string>();
            /// <summary>
            /// Starts empty; the no-reply test relies on this.
            /// </summary>
            public string Reply = "";

            public void WriteString(string writeString) => Written.Add(writeString);

            public string WriteStringResponse(string writeString)
            {
                Written.Add(writeString);
                return Reply;
            }

            /// <summary>
            /// Returns itself, so every call stays on this scripted object.
            /// </summary>
            public IScpiCommunication Connect(IScpiCommunication comm) => this;
        }

        private static ScpiCommand Command(string mnemonic) => new ScpiCommand { Mnemonic = mnemonic };

        [Fact]
        public void ATreeOfCommandsSendsItsPathAndParsesTheQueryReply()
        {
            var root = Command("Root");
            var measure = Command("MEAS");
            var voltage = Command("VOLT?");
            var inserted = new List<object>();
            // The handler is on root's collection only, so adding voltage under measure is not
            // reported and inserted holds only measure.
            root.ScpiCommands.InsertComplete += (s, e) => inserted.Add(e.Value);
            root.ScpiCommands.Add(measure);
            measure.ScpiCommands.Add(voltage);
            var instrument = new ScriptedInstrument { Reply = "1.5,2.5\r\n" };

            Assert.Equal(new object[] { measure }, inserted);
            Assert.Same(measure, voltage.Parent);
            // The trailing CR LF is trimmed from the reply, and the written path leaves out Root,
            // giving "MEAS:VOLT?" and a newline.
            Assert.Equal("1.5,2.5", voltage.Execute(instrument));
            Assert.Equal(new[] { "MEAS:VOLT?\n" }, instrument.Written);
            // Splitting "1.5,2.5" at the comma gives two parameters, the second being "2.5".
            Assert.Equal(2, voltage.ResponseParameters.Count);
            Assert.Equal("2.5", voltage.ResponseParameters[1].Value);
        }

        [Fact]
        public void ACommandWithParametersIsWrittenWithoutWaitingForAReply()
        {
            var source = Command("SOUR");
            var level = Command("VOLT");
            source.ScpiCommands.Add(level);
            level.Parameters.Add(new ScpiParameter("3.3"));
            level.Parameters.Add(new ScpiParameter("MAX"));
            var instrument = new ScriptedInstrument();

            // A command without a question mark is sent as the path, a space and the comma-joined
            // parameters; Execute returns empty and exactly one string is written.
            Assert.Equal("", level.Execute(instrument));
            Assert.Equal(new[] { "SOUR:VOLT 3.3,MAX\n" }, instrument.Written);
        }

        [Fact]
        public void AResponseParameterRaisesValueChangedOnlyForNewText()
        {
            var query = Command("*IDN?");
            var instrument = new ScriptedInstrument { Reply = "maker,model" };
            query.Execute(instrument);
            var changes = new List<object>();
            // The handler is attached after the first Execute. The same reply then raises nothing,
            // and the new reply raises once with "other", since only the first field changed.
            query.ResponseParameters[0].ValueChanged += (s, e) => changes.Add(e.Value);

            query.Execute(instrument);
            instrument.Reply = "other,model";
            query.Execute(instrument);

            Assert.Equal(new object[] { "other" }, changes);
        }

        [Fact]
        public void ARemovedCommandIsReportedToListeners()
        {
            var root = Command("Root");
            var child = Command("SYST");
            root.ScpiCommands.Add(child);
            CollectionEventArgs removed = null;
            root.ScpiCommands.RemoveComplete += (s, e) => removed = e;

            root.ScpiCommands.Remove(child);

            // The event carries the removed command itself, and the count confirms it left the
            // collection.
            Assert.Same(child, removed.Value);
            Assert.Equal(0, root.ScpiCommands.Count);
        }

        [Fact]
        public void AnInstrumentThatTimesOutIsNotConnected()
        {
            Assert.True(ScpiEngine.IsConnected(new ScriptedInstrument { Reply = "maker,model" }));
            // A reply reading "Time out" counts as not connected.
            Assert.False(ScpiEngine.IsConnected(new ScriptedInstrument { Reply = "Time out" }));
        }

        [Fact]
        public void AnInstrumentThatGivesNoReplyIsNotConnected()
        {
            Assert.False(ScpiEngine.IsConnected(new ScriptedInstrument()));
        }

        [Fact]
        public void ACommandRemovedUnderATreeNodeOutsideAViewDropsItsChildNode()
        {
            var measure = Command("MEAS");
            var voltage = Command("VOLT?");
            // The node is built before voltage is added, so the child node appears because the
            // node follows the command's collection.
            var node = new ScpiTreeNode(measure, true);
            measure.ScpiCommands.Add(voltage);
            Assert.Equal(1, node.Nodes.Count);

            measure.ScpiCommands.Remove(voltage);

            Assert.Equal(0, node.Nodes.Count);
        }
    }
}
