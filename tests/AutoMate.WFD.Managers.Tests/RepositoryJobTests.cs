using System.Collections.Generic;
using AutoMate.AutoMate.WFD.Managers;
using AutoMate.Constructs.v11;
using AutoMate.Messages.WCF;
using AutoMate.Server;
using AutoMate.SMC.Managers;
using Xunit;

namespace AutoMate.WFD.Managers.Tests
{
    public class RepositoryJobTests
    {
        [Fact]
        public void SignInLoadsTreeWithAgentsAndSubscribes()
        {
            using (Harness harness = new Harness())
            {
                List<string> ids = new List<string>();
                foreach (AutomationObjectInfoConstruct info in harness.Manager.TreeContents)
                    ids.Add(info.ID);
                Assert.Contains("{589D12C2-1282-4466-B7E3-FE547509AF31}", ids);
                Assert.Contains(ManagementService.LocalAgentID, ids);
                Assert.Equal(Harness.Username, harness.Manager.ActiveUser.Username);
                Harness.WaitFor(() => harness.Server.Subscriptions.Count == 1 && new List<List<EventTypes>>(harness.Server.Subscriptions.Values)[0].Count == 2);
                Assert.Equal(new List<EventTypes> { EventTypes.Diagnostics, EventTypes.WorkflowItems }, new List<List<EventTypes>>(harness.Server.Subscriptions.Values)[0]);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndLoadsNoTree()
        {
            List<string> box = Harness.CloseMessageBox();
            using (Harness harness = new Harness("wrong"))
            {
                Assert.Contains("The username or password is incorrect.", box);
                Assert.NotEqual(AuthenticationState.Authenticated, harness.Manager.AuthenticationState);
                Assert.Empty(harness.Manager.TreeContents);
            }
        }
    }
}
