/*
 * xUnit tests of three helpers: an XML round trip of a workflow holding a trigger, a link, a
 * variable and one item of each listed kind; the rule for variable names; and the split of a
 * server address into host and port.
 */
using AutoMate.Constructs.v11;
using AutoMate.Utilities.v11;
using Xunit;

namespace AutoMate.WFD.Managers.Tests
{
    public class DataTests
    {
        [Fact]
        public void AWorkflowOfEveryItemKindSurvivesTheXmlRoundTrip()
        {
            WorkFlowConstruct workflow = new WorkFlowConstruct();
            workflow.Triggers.Add(new WorkFlowTriggerConstruct { TriggerType = TriggerType.File, X = 5 });
            foreach (WorkFlowItemConstruct item in new WorkFlowItemConstruct[] { new WorkFlowItemConstruct(), new WorkFlowConditionConstruct { Expression = "1 = 1" }, new WorkFlowWaitConstruct(), new WorkFlowJoinerConstruct(), new WorkFlowCommentConstruct() })
                workflow.Items.Add(item);
            workflow.Links.Add(new WorkFlowLinkConstruct { SourcePoint = new System.Drawing.Point(1, 2), Result = LinkResultType.False });
            workflow.Variables.Add(new VariableConstruct { Name = "Rows", DataType = GlobalDataType.Dataset, Private = true });

            string xml = workflow.SerializeToXml();
            WorkFlowConstruct back = (WorkFlowConstruct)workflow.DeserializeFromXml(xml);
            // Comparing the second serialization with the first catches any property lost or
            // changed on the way back in.
            Assert.Equal(xml, back.SerializeToXml());
            Assert.IsType<WorkFlowTriggerConstruct>(back.Triggers[0]);
            // The items must come back in the same order and as their own types, not as the base
            // item type.
            Assert.Equal(workflow.Items.ConvertAll(item => item.GetType()), back.Items.ConvertAll(item => item.GetType()));
        }

        [Theory]
        [InlineData("Total", true)]
        [InlineData("_row2", true)]
        [InlineData("", false)]
        [InlineData("2nd", false)]
        [InlineData("two words", false)]
        [InlineData("a-b", false)]
        public void VariableNamesStartWithALetterOrUnderscore(string Name, bool Valid)
        {
            Assert.Equal(Valid, new OperationManager().IsValidVariableName(Name));
        }

        [Fact]
        public void AHostIsSplitFromItsPortOrTakesTheDefault()
        {
            Assert.Equal("server", StringManager.GetHostname("server:1234"));
            Assert.Equal(1234, StringManager.GetPort("server:1234"));
            Assert.Equal("server", StringManager.GetHostname("server"));
            // With no colon, the port is the default constant.
            Assert.Equal(StringManager.DefaultServerPort, StringManager.GetPort("server"));
        }
    }
}
