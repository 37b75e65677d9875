using System;
using System.Linq;
using TcCore.TaskScheduler;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The scheduler's system tasks as it seeds them (the rows are checked in the database by
    /// ServiceTests, the work of each task by TerminalTasksTests, DatabaseTasksTests and
    /// MessageTasksTests).
    /// </summary>
    [Collection("Registry")]
    public class SystemTasksTests
    {
        private readonly AgentFixture fixture;

        public SystemTasksTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheSixteenSystemTasksAreSeededUnderTypeNamesTheSchedulerCreatesThemFrom()
        {
            var seeds = TimeCardScheduler.timecardSystemTasks;

            Assert.Equal(16, seeds.Count);
            Assert.Equal(16, seeds.Select(s => s.Task.Name).Distinct().Count());
            Assert.Equal(16, seeds.Select(s => s.SystemTask.Task.Split(',')[0]).Distinct().Count());
            foreach (var seed in seeds)
            {
                Assert.False(string.IsNullOrEmpty(seed.Task.Name));
                // What Execute does with the stored name.
                var task = (TimeCardScheduledTask)Activator.CreateInstance(Type.GetType(seed.SystemTask.Task));
                Assert.Equal(seed.Task.Name, task.Name);
            }

            var byName = seeds.ToDictionary(s => s.Task.Name, s => s.Task);
            Assert.Equal(6, byName["Datensicherung erstellen"].Interval);
            Assert.Equal(new TimeSpan(2, 0, 0), byName["Datensicherung erstellen"].Date.TimeOfDay);
            Assert.Equal(new TimeSpan(1, 30, 0), byName["Lizenzprüfung"].Date.TimeOfDay);
            Assert.Equal(new TimeSpan(3, 30, 0), byName["Lizenzprüfungssteuerung"].Date.TimeOfDay);
            Assert.Equal(4, byName["Onlinestatusprüfung für Terminal 3"].Interval);
            Assert.Equal(10, byName["SQL Server Bereinigung"].Interval);
            Assert.Equal(0, byName["SQL Server Bereinigung"].WEEDAYS);
            // The T3 update runs only once something clears its last run.
            Assert.Equal(1, byName["UpdateT3"].Interval);
            Assert.NotNull(byName["UpdateT3"].LastExecution);
        }
    }
}
