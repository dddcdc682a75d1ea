using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvbeDex.Events;
using Xunit;

namespace Tests.Common
{
	public class EventManagerTests
	{
		[Fact]
		public void HookRunsItsActionOnlyWhenTheArgumentsPassItsConditionsAndIsKeptOnDisk()
		{
			string file = Path.GetTempFileName();
			File.Delete(file);
			try
			{
				EventManager em = new EventManager(file);
				List<string> ran = new List<string>();
				AutoResetEvent done = new AutoResetEvent(false);
				em.RegisterAction("alert", delegate(int id, List<ActionInput> inputs, List<EventArgument> args, EventHook hook)
				{
					lock (ran) ran.Add(id + ":" + ActionInput.GetValue(inputs, "alertsubject"));
					done.Set();
					return true;
				});

				// As the alerts page builds a hook on "service started" for SMTP only.
				EventHook h = new EventHook();
				h.EventGuid = (int)EventTypes.ServiceStarted;
				h.Owner = "";
				h.SetConditions(new List<EventCondition> { EventCondition.ConditionFactory("evbedex.events.eventconditionstring", "", "service", "smtp", "", "Equals") });
				EventAction a = new EventAction();
				a.ActionName = "alert";
				a.Inputs.Add(new ActionInput("alertsubject", "SMTP up"));
				h.SetActions(new List<EventAction> { a });
				em.HookEvent(h);

				em.FireEvent((int)EventTypes.ServiceStarted, new List<EventArgument> { new EventArgumentString("service", "POP") });
				em.FireEvent((int)EventTypes.ServiceStopped, new List<EventArgument> { new EventArgumentString("service", "SMTP") });
				em.FireEvent((int)EventTypes.ServiceStarted, new List<EventArgument> { new EventArgumentString("service", "SMTP") });
				Assert.True(done.WaitOne(5000));
				Thread.Sleep(200);
				Assert.Equal(new List<string> { "10000:SMTP up" }, ran);

				EventManager reloaded = new EventManager(file);
				Assert.Equal("service", reloaded.GetHookByGuid(h.Guid).GetConditions()[0].Key);
				Assert.Contains("@EventCategory_Server", reloaded.GetCategories(true, false, false, new List<int>(), false));
				Assert.DoesNotContain("@EventCategory_Server", reloaded.GetCategories(false, false, true, new List<int>(), false));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
