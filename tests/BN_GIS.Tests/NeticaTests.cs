/*
 * Exercises the BNetDll and BNodeDll wrappers over a BNeticaDll engine: opening a net and reading
 * its nodes, compiling, entering findings, certainties and expected values, error reporting, and
 * saving. Each test opens its own copy of small.dne through Open, so a test that changes or saves
 * the net leaves the others' files alone. Nets are compiled before beliefs are read or findings
 * entered.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BN_GIS.Tests
{
    // The wrapper's rules over the Netica stand-in, on small.dne: discrete roots A and B (B's states
    // have levels 1, 2, 3 and no table), their child C, and a continuous root D (levels 0, 10, 20).
    public class NeticaTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so every test gets its own engine.
        /// </summary>
        private BNeticaDll netica = new BNeticaDll();

        private BNetDll Open()
        {
            BNetDll net = new BNetDll(netica);
            net.Open(Helpers.Data("small.dne"));
            return net;
        }

        [Fact]
        public void OpenGivesTheNodesWithTheirKindsTypesParentsAndStates()
        {
            BNetDll net = Open();
            Assert.Equal("small", net.Name);
            Assert.Equal(new[] { "A", "B", "C", "D" }, net.Nodes.Select(n => n.Name).ToArray());
            Assert.All(net.Nodes, n => Assert.Equal(NodeKind.NatureNode, n.Kind));
            Assert.Equal(new[] { NodeType.DiscreteType, NodeType.DiscreteType, NodeType.DiscreteType, NodeType.ContinuousType },
                net.Nodes.Select(n => n.Type).ToArray());
            BNodeDll c = net.GetNode("C");
            Assert.Equal(new[] { "A", "B" }, c.Parents.Select(n => n.Name).ToArray());
            Assert.Empty(net.GetNode("A").Parents);
            BNodeDll b = net.GetNode("B");
            Assert.Equal(new[] { "b1", "b2", "b3" }, Enumerable.Range(0, b.NumberStates).Select(b.StateName).ToArray());
            Assert.Equal(2, net.GetNode("D").NumberStates);
            // Parent states are given by index in parent order: {1, 1} is A's second state and B's
            // second, where C's yes is 0.2.
            Assert.Equal(new float[] { 0.2f, 0.8f }, c.GetProbs(new[] { 1, 1 }));
            net.Close();
        }

        [Fact]
        public void CompileGivesARootWithoutATableEqualProbabilities()
        {
            BNetDll net = Open();
            bool complete;
            // B starts without a table; compiling fills it with equal shares, 1/3 for each of its
            // three states.
            Assert.False(net.GetNode("B").HasTable(out complete));
            net.Compile();
            BNodeDll b = net.GetNode("B");
            Assert.True(b.HasTable(out complete));
            Assert.All(b.GetProbs(null), p => Assert.Equal(1 / 3.0, p, 5));
            // As a root with no findings, A's beliefs equal its table.
            Assert.Equal(new float[] { 0.3f, 0.7f }, net.GetNode("A").GetBeliefs());
            // C's beliefs are its table averaged over A and equal shares of B.
            Assert.Equal(0.3 * 0.8 + 0.7 * (0.4 + 0.2 + 0.1) / 3, net.GetNode("C").GetBelief("yes"), 5);
        }

        [Fact]
        public void EnterFindingTakesStateNamesAndWholeNumberValuesOnly()
        {
            BNetDll net = Open();
            net.Compile();
            BNodeDll a = net.GetNode("A"), b = net.GetNode("B"), d = net.GetNode("D");
            a.EnterFinding((object)"a2");
            Assert.Equal(new float[] { 0, 1 }, a.GetBeliefs());
            // The short 2 matches B's level 2, so the finding falls on b2.
            b.EnterFinding((object)(short)2);
            Assert.Equal(new float[] { 0, 1, 0 }, b.GetBeliefs());
            // The int 15 lies between D's levels 10 and 20, so it selects D's second state.
            d.EnterFinding((object)15);
            Assert.Equal(new float[] { 0, 1 }, d.GetBeliefs());
            // With A at a2 and B at b2, C's yes belief is its table entry 0.2.
            Assert.Equal(0.2f, net.GetNode("C").GetBelief("yes"), 5);
            // A double is refused even when it holds a whole number.
            Assert.Throws<Exception>(() => b.EnterFinding((object)2.0));
            Assert.Throws<Exception>(() => a.EnterFinding((object)1));
        }

        [Fact]
        public void EnterFindingWithCertaintyRewritesARootsTable()
        {
            BNetDll net = Open();
            net.Compile();
            BNodeDll b = net.GetNode("B");
            // Certainty 0.7 on b3 shares the remaining 0.3 equally over the other two states, 0.15
            // each, and as a root B's beliefs then equal this row.
            b.EnterFinding((object)"b3", 0.7f);
            float[] probs = b.GetProbs(null);
            Assert.Equal(new[] { 0.15, 0.15, 0.7 }, probs.Select(p => Math.Round(p, 5)).ToArray());
            Assert.Equal(probs, b.GetBeliefs());
            // A certainty of 1 on one row leaves no finding of probability 0 for the next.
            BNodeDll a = net.GetNode("A");
            a.EnterFinding((object)"a1", 1.0f);
            // The second call rewrites the row again: a2 gets 0.9 and a1 the 0.1 left.
            a.EnterFinding((object)"a2", 0.9f);
            Assert.Equal(new[] { 0.1, 0.9 }, a.GetBeliefs().Select(p => Math.Round(p, 5)).ToArray());
            // A node with parents has no single row to rewrite.
            Assert.Throws<Exception>(() => net.GetNode("C").EnterFinding((object)"yes", 0.9f));
        }

        [Fact]
        public void EnterExpectedValueWorksWhereTheDecimalSeparatorIsAComma()
        {
            BNetDll net = Open();
            net.Compile();
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes the decimal separator as a comma; the previous culture is restored in
            // finally so later code runs under it again.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // For mean 12.5 and standard deviation 2.5, [0, 10) spans -5 to -1 standard
                // deviations, mass about 0.158655, and [10, 20] spans -1 to 3, about 0.839995;
                // normalised over their sum 0.99865 they give 0.158869 and 0.841131.
                net.GetNode("D").EnterExpectedValue(12.5, 2.5);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // The normal distribution's mass over [0, 10) and [10, 20], normalised.
            Assert.Equal(0.158869, net.GetNode("D").GetBelief(0), 5);
            double mean, stddev;
            net.GetNode("D").GetExpectedValue(out mean, out stddev);
            // The expected value weighs each interval's midpoint, 5 and 15, by its belief.
            Assert.Equal(5 * 0.158869 + 15 * 0.841131, mean, 4);
        }

        [Fact]
        public void GetNodeAndEngineErrors()
        {
            BNetDll none = new BNetDll(netica);
            // A net that was never opened returns null for any name, while an opened net throws on
            // an unknown one.
            Assert.Null(none.GetNode("A"));
            Exception missing = Assert.Throws<Exception>(() => none.Open(Helpers.Data("missing.dne")));
            Assert.Contains("missing.dne", missing.Message);
            // Without a licence only nets of up to 15 nodes open.
            string large = Helpers.Data("large.dne");
            // Sixteen two-state nodes, one over the limit.
            File.WriteAllText(large, "bnet large {\n" + string.Concat(Enumerable.Range(0, 16).Select(i =>
                "node N" + i + " { kind = NATURE; discrete = TRUE; states = (s0, s1); parents = (); };\n")) + "};\n");
            Assert.Contains("limited mode", Assert.Throws<Exception>(() => none.Open(large)).Message);

            BNetDll net = Open();
            Assert.Throws<Exception>(() => net.GetNode("Z"));
            net.Compile();
            // a3 is not a state of A, so the engine's error surfaces as an exception naming
            // EnterFinding.
            Exception unknown = Assert.Throws<Exception>(() => net.GetNode("A").EnterFinding("a3"));
            Assert.Contains("EnterFinding", unknown.Message);
            // The error was reported once and cleared.
            string message;
            Assert.False(net.CheckError(out message));
            // The same call with a valid state now goes through, as no stale error is left.
            net.GetNode("A").EnterFinding("a1");
        }

        [Fact]
        public void SaveAsThenOpenKeepsTheNet()
        {
            BNetDll net = Open();
            // A null parent-state array addresses the single row of the root A.
            net.GetNode("A").SetProbs(null, new float[] { 0.25f, 0.75f });
            string file = Helpers.Data("saved.dne");
            net.SaveAs(file);
            BNetDll back = new BNetDll(netica);
            back.Open(file);
            // Each node is compared by name, type, state count and parent names, in node order.
            Assert.Equal(net.Nodes.Select(n => n.Name + n.Type + n.NumberStates + string.Join(",", n.Parents.Select(p => p.Name))),
                back.Nodes.Select(n => n.Name + n.Type + n.NumberStates + string.Join(",", n.Parents.Select(p => p.Name))));
            Assert.Equal(new float[] { 0.25f, 0.75f }, back.GetNode("A").GetProbs(null));
            Assert.Equal(new float[] { 0.7f, 0.3f }, back.GetNode("C").GetProbs(new[] { 0, 2 }));
            bool complete;
            // B still has no table after the round trip.
            Assert.False(back.GetNode("B").HasTable(out complete));
            // An int finding on B is still accepted, so B's state levels survived the save.
            back.GetNode("B").EnterFinding((object)3);
        }
    }
}
