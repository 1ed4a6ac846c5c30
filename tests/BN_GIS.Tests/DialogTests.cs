/*
 * Drives the node, attribute and table dialogs against the tree of a new case, checking which
 * nodes each category offers and how applying a dialog adds or edits the link kept in a tree
 * node's Tag. Each dialog is built on the tree's current selection: a category alone means adding
 * a link, and one of its children means editing that child's link. The tests read Tree.Nodes[0] as
 * Background, [1] as Classification, [2] as Mediator and [3] as Observation. The small helpers
 * pick combo items by text, show and apply a form, and list the nodes a form offers.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BN_GIS.Tests
{
    // The tree's dialogs on a new case of parcels.dbf and landuse.dne: discrete roots Soil and Drain,
    // continuous root Rain, Crop (child of all three), Green and Risk (children of Crop) and the
    // deterministic Water (child of Rain).
    public class DialogTests : CaseTests
    {
        public DialogTests()
        {
            // xUnit makes a fresh instance for every test, so each test starts from its own empty
            // case.
            NewCase();
        }

        /// <summary>
        /// First throws when no top-level node has that text; a child of -1 selects the category
        /// itself, and any other value selects that child so the next dialog edits it.
        /// </summary>
        private void Select(string category, int child = -1)
        {
            TreeNode node = Tree.Nodes.Cast<TreeNode>().First(n => n.Text == category);
            Tree.SelectedNode = child < 0 ? node : node.Nodes[child];
        }

        /// <summary>
        /// An item not in the list gives IndexOf -1, which leaves the box with nothing selected
        /// instead of throwing.
        /// </summary>
        private static void Choose(Form form, string combo, string item)
        {
            ComboBox box = Helpers.Control<ComboBox>(form, combo);
            box.SelectedIndex = box.Items.IndexOf(item);
        }

        /// <summary>
        /// The form is shown first because PerformClick only raises Click on a button that can be
        /// selected, and a hidden form's button cannot.
        /// </summary>
        private static void Apply(Form form)
        {
            form.Show();
            Helpers.Control<Button>(form, "btnApply").PerformClick();
        }

        /// <summary>
        /// Returns the offered node names in list order; every item is cast to string.
        /// </summary>
        private static string[] Nodes(Form form)
        {
            return Helpers.Control<ComboBox>(form, "cboxNode").Items.Cast<string>().ToArray();
        }

        [Fact]
        public void DiscreteDialogAddsAndEditsALink()
        {
            Select("Observation");
            FormAddAttrDiscrete form = new FormAddAttrDiscrete(ext.ext_bn);
            // Switching to the deterministic Water leaves no certainty fields behind.
            Choose(form, "cboxNode", "Water");
            Assert.Equal(new[] { "" }, Helpers.Control<ComboBox>(form, "cboxCert").Items.Cast<string>());
            // Green with field GREEN and certainty CROPCERT becomes a new link, kept as the Tag of
            // Observation's first child.
            Choose(form, "cboxNode", "Green");
            Choose(form, "cboxField", "GREEN");
            Choose(form, "cboxCert", "CROPCERT");
            Apply(form);
            BNDiscreteVar green = (BNDiscreteVar)Tree.Nodes[3].Nodes[0].Tag;
            Assert.Equal(new[] { "Green", "GREEN", "CROPCERT" }, new[] { green.name, green.state, green.certainty });

            // Selecting that child reopens the dialog on the existing link: only its own node is
            // offered and its certainty is preloaded.
            Select("Observation", 0);
            form = new FormAddAttrDiscrete(ext.ext_bn);
            Assert.Equal(new[] { "Green" }, Nodes(form));
            Assert.Equal("CROPCERT", Helpers.Control<ComboBox>(form, "cboxCert").Text);
            Choose(form, "cboxField", "CROP");
            // Choosing the empty item clears the certainty.
            Choose(form, "cboxCert", "");
            Apply(form);
            // Editing changes the same object in place; no second child is added.
            Assert.Single(Tree.Nodes[3].Nodes);
            Assert.Same(green, Tree.Nodes[3].Nodes[0].Tag);
            Assert.Equal(new[] { "CROP", "" }, new[] { green.state, green.certainty });
        }

        [Fact]
        public void ContinuousDialogAddsAndEditsALink()
        {
            // No node is chosen here; the link's name comes out as Rain, the only continuous node
            // Background offers.
            Select("Background");
            FormAddAttrContinuous form = new FormAddAttrContinuous(ext.ext_bn);
            Choose(form, "cboxField", "RAIN");
            Choose(form, "cboxStdDev", "RAINSD");
            Apply(form);
            BNContinuousVar rain = (BNContinuousVar)Tree.Nodes[0].Nodes[0].Tag;
            Assert.Equal(new[] { "Rain", "RAIN", "RAINSD" }, new[] { rain.name, rain.value, rain.stddev });

            Select("Background", 0);
            form = new FormAddAttrContinuous(ext.ext_bn);
            Assert.Equal("RAINSD", Helpers.Control<ComboBox>(form, "cboxStdDev").Text);
            // The empty item clears the standard deviation of the edited link.
            Choose(form, "cboxStdDev", "");
            Apply(form);
            Assert.Same(rain, Tree.Nodes[0].Nodes.Cast<TreeNode>().Single().Tag);
            Assert.Equal(new[] { "RAIN", "" }, new[] { rain.value, rain.stddev });
        }

        [Fact]
        public void ProbabilityDialogNeedsAFieldForEveryState()
        {
            Select("Classification");
            FormAddAttrPercent form = new FormAddAttrPercent(ext.ext_bn);
            Choose(form, "cboxNode", "Risk");
            DataGridView grid = Helpers.Control<DataGridView>(form, "gridStates");
            // The grid has one row per state of Risk, in state order, with the state in cell 0 and
            // its field in cell 1.
            Assert.Equal(new[] { "lo", "hi" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            grid.Rows[0].Cells[1].Value = "PLO";
            Apply(form);
            // With only the first state given a field, applying adds nothing.
            Assert.Empty(Tree.Nodes[1].Nodes);
            grid.Rows[1].Cells[1].Value = "PHI";
            Apply(form);
            BNAttrPercent risk = (BNAttrPercent)Tree.Nodes[1].Nodes[0].Tag;
            Assert.Equal("Risk", risk.name);
            // percentfield holds the fields in the grid's row order, here lo then hi.
            Assert.Equal(new[] { "PLO", "PHI" }, risk.percentfield);

            Select("Classification", 0);
            form = new FormAddAttrPercent(ext.ext_bn);
            grid = Helpers.Control<DataGridView>(form, "gridStates");
            Assert.Equal(new[] { "PLO", "PHI" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value));
            // Only the first row changes, so the edited link keeps PHI for hi.
            grid.Rows[0].Cells[1].Value = "PGOOD";
            Apply(form);
            Assert.Same(risk, Tree.Nodes[1].Nodes.Cast<TreeNode>().Single().Tag);
            Assert.Equal(new[] { "PGOOD", "PHI" }, risk.percentfield);
        }

        [Fact]
        public void AddNodeLinksMediatorsUntilNoneIsLeft()
        {
            // Five applies against four unlinked candidates: each apply links one more node, and
            // the fifth finds none left, so Mediator ends with exactly four children.
            for (int i = 0; i < 5; i++)
            {
                Select("Mediator");
                Apply(new FormAddNode(ext.ext_bn));
            }
            Assert.Equal(new[] { "Crop", "Green", "Risk", "Water" }, Tree.Nodes[2].Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Every Mediator link is a BNDiscreteVar.
            Assert.All(Tree.Nodes[2].Nodes.Cast<TreeNode>(), n => Assert.IsType<BNDiscreteVar>(n.Tag));

            // Editing Green offers only Green, and applying again keeps the same object at the
            // same index.
            Select("Mediator", 1);
            object green = Tree.SelectedNode.Tag;
            FormAddNode form = new FormAddNode(ext.ext_bn);
            Assert.Equal(new[] { "Green" }, Nodes(form));
            Apply(form);
            Assert.Equal(4, Tree.Nodes[2].Nodes.Count);
            Assert.Same(green, Tree.Nodes[2].Nodes[1].Tag);
        }

        [Fact]
        public void NodeListsFollowTheCategoryRules()
        {
            Select("Background");
            // Background offers only the roots: the discrete Soil and Drain, and the continuous
            // Rain.
            Assert.Equal(new[] { "Soil", "Drain" }, Nodes(new FormAddAttrDiscrete(ext.ext_bn)));
            Assert.Equal(new[] { "Soil", "Drain" }, Nodes(new FormAddAttrPercent(ext.ext_bn)));
            Assert.Equal(new[] { "Rain" }, Nodes(new FormAddAttrContinuous(ext.ext_bn)));
            Select("Observation");
            // Observation offers the non-roots, none of which is continuous, so the continuous
            // dialog lists nothing.
            Assert.Equal(new[] { "Crop", "Green", "Risk", "Water" }, Nodes(new FormAddAttrDiscrete(ext.ext_bn)));
            Assert.Equal(new[] { "Crop", "Green", "Risk", "Water" }, Nodes(new FormAddAttrPercent(ext.ext_bn)));
            Assert.Empty(Nodes(new FormAddAttrContinuous(ext.ext_bn)));
            Select("Classification");
            // Classification lists every node but the continuous Rain.
            Assert.Equal(new[] { "Soil", "Drain", "Crop", "Green", "Risk", "Water" }, Nodes(new FormAddAttrDiscrete(ext.ext_bn)));
            Select("Mediator");
            Assert.Equal(new[] { "Crop", "Green", "Risk", "Water" }, Nodes(new FormAddNode(ext.ext_bn)));
            // A linked node is offered no more.
            Add("Classification", new BNDiscreteVar { name = "Crop" });
            Select("Mediator");
            Assert.Equal(new[] { "Green", "Risk", "Water" }, Nodes(new FormAddNode(ext.ext_bn)));
        }

        [Fact]
        public void RightClickSelectsTheNodeTheMenuActsOn()
        {
            // Selection starts on Background so the assertion shows the right click moved it.
            Tree.SelectedNode = Tree.Nodes[0];
            System.Drawing.Rectangle bounds = Tree.Nodes[2].Bounds;
            // OnMouseDown is protected, so reflection raises the right-button press directly, two
            // pixels inside Mediator's bounds.
            typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0) });
            Assert.Equal("Mediator", Tree.SelectedNode.Text);
        }

        [Fact]
        public void TableViewHoldsTheNodesTable()
        {
            // Crop is linked first so it can be selected under Classification.
            Add("Classification", new BNDiscreteVar { name = "Crop", state = "CROP" });
            Select("Classification", 0);
            FormTable form = new FormTable(ext.ext_bn);
            Assert.Equal("Table - Crop", form.Text);
            DataGridView grid = Helpers.Control<DataGridView>(form, "gridTable");
            // The columns are Crop's parents Soil, Rain and Drain, then one per state of Crop, yes
            // and no.
            Assert.Equal(new[] { "Soil", "Rain", "Drain", "yes", "no" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            // Eight rows are the 2 × 2 × 2 combinations of the parents' states.
            Assert.Equal(8, grid.Rows.Count);
            Assert.Equal(new object[] { "sand", "dry", "good", 0.9f, 0.1f }, grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            // The last parent varies fastest: row = Soil × 4 + Rain × 2 + Drain, so row 3 is 0, 1,
            // 1, i.e. sand, wet, poor, and row 7 is 1, 1, 1, i.e. clay, wet, poor.
            Assert.Equal(new object[] { "sand", "wet", "poor", 0.4f, 0.6f }, grid.Rows[3].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Equal(new object[] { "clay", "wet", "poor", 0.1f, 0.9f }, grid.Rows[7].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
        }
    }
}
