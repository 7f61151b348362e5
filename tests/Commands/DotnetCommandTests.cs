/*
 * Runs a creator and an invoker in a procedure against the framework classes StringBuilder and
 * StringReader, and checks the invoker's return value. Each test points the creator at a class's
 * assembly and full name and links the invoker's Instance to the creator's. It then picks a
 * constructor and a method by their reflection text, fills in the parameters those choices create,
 * starts the sequence and records the first exception.
 */
using System;
using System.Text;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The .NET commands in a procedure: a creator makes an object of a framework class, an invoker
    /// linked to it calls one of its methods, and the method's result is the invoker's return value.
    /// Methods are chosen by the text the editor lists them with.
    /// </summary>
    public class DotnetCommandTests
    {
        [Fact]
        public void AnInvokerCallsAMethodOfAFrameworkClassAndReturnsItsResult()
        {
            var sequence = new ExecCommandSequence("procedure");
            var creator = Catalogue.Create<DotnetCreator>("DotnetCreator");
            creator.AssemblyFile = typeof(StringBuilder).Assembly.Location;
            creator.ClassName = typeof(StringBuilder).FullName;
            var invoker = Catalogue.Create<DotnetInvoker>("DotnetInvoker");
            sequence.Commands.Add(creator);
            sequence.Commands.Add(invoker);
            // Linking Instance makes the invoker call its method on the object the creator built.
            invoker.CommandParameters13["Instance"].LinkTo(creator.CommandParameters13["Instance"]);
            // The choice is the ConstructorInfo's text; the parameter "value" filled in below is
            // the constructor's own parameter name, so it is only there once this choice is made.
            creator.MethodName = typeof(StringBuilder).GetConstructor(new[] { typeof(string) }).ToString();
            invoker.MethodName = typeof(StringBuilder).GetMethod("ToString", new[] { typeof(int), typeof(int) }).ToString();
            creator.CommandParameters13["value"].Value = "electrochemistry";
            invoker.CommandParameters13["startIndex"].Value = 0;
            // ToString(0, 7) on "electrochemistry" gives the first seven characters, "electro".
            invoker.CommandParameters13["length"].Value = 7;
            Exception error = null;
            // Keeps the first exception reported; later ones do not overwrite it.
            sequence.ExceptionOccured += (s, e) => error = error ?? e.Exception;

            sequence.Start();

            Assert.Null(error);
            Assert.Equal("electrochemistry", creator.Instance.ToString());
            Assert.Equal("electro", invoker.CommandParameters13["ReturnValue"].Value);
        }

        [Fact]
        public void ACreatorBuildsAnObjectWhoseClassHasNoParameterlessConstructor()
        {
            var sequence = new ExecCommandSequence("procedure");
            var creator = Catalogue.Create<DotnetCreator>("DotnetCreator");
            creator.AssemblyFile = typeof(System.IO.StringReader).Assembly.Location;
            creator.ClassName = typeof(System.IO.StringReader).FullName;
            var invoker = Catalogue.Create<DotnetInvoker>("DotnetInvoker");
            sequence.Commands.Add(creator);
            sequence.Commands.Add(invoker);
            invoker.CommandParameters13["Instance"].LinkTo(creator.CommandParameters13["Instance"]);
            // StringReader's only constructor here takes a string named s, so the creator has to
            // pass an argument to build the object.
            creator.MethodName = typeof(System.IO.StringReader).GetConstructor(new[] { typeof(string) }).ToString();
            invoker.MethodName = typeof(System.IO.StringReader).GetMethod("ReadToEnd").ToString();
            creator.CommandParameters13["s"].Value = "electrochemistry";
            Exception error = null;
            sequence.ExceptionOccured += (s, e) => error = error ?? e.Exception;

            sequence.Start();

            Assert.Null(error);
            Assert.Equal("electrochemistry", invoker.CommandParameters13["ReturnValue"].Value);
        }
    }
}
