using System;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using Tests.Tcp;
using Xunit;

namespace Tests.Service
{
	/// <summary>
	/// The global update jobs through the store the service shares (Mailman.Get()): each job runs
	/// on its own thread and writes the domain's files, which a fresh read of the domain folder sees.
	/// </summary>
	public class GlobalUpdaterTests
	{
		/// <summary>
		/// Asks for the job until a fresh read of the domain shows its result (a request made while
		/// an earlier job still runs is dropped).
		/// </summary>
		private static Domain UpdateUntil(Action update, Func<Domain, bool> done, string domainName = TcpTestStore.Domain)
		{
			Domain live = null;
			Assert.True(TcpTestStore.Get().GetDomain(domainName, out live));
			for (int i = 0; i < 100; i++)
			{
				update();
				Thread.Sleep(100);
				Domain reloaded = new Domain(live.name, live.Path);
				reloaded.Load();
				if (done(reloaded))
					return reloaded;
			}
			return null;
		}

		[Fact]
		public void AllDomainSettingsAreChangedAndSaved()
		{
			GlobalUpdate[] items = { new GlobalUpdate(GlobalUpdateFieldType.ShowNotes, false) };
			Domain reloaded = UpdateUntil(delegate { GlobalUpdater.UpdateAllDomainSettings(items); }, delegate(Domain d) { return !d.settings.showNotes; });
			Assert.NotNull(reloaded);
		}

		[Fact]
		public void AUserSettingIsChangedAndSaved()
		{
			GlobalUpdate[] items = { new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFont, "Verdana") };
			Domain reloaded = UpdateUntil(delegate { GlobalUpdater.UpdateUserSettings(items, "dave@" + TcpTestStore.Domain); }, delegate(Domain d)
			{
				User dave = null;
				return d.GetUser("dave", ref dave) && dave.Settings.composeFont == "Verdana";
			});
			Assert.NotNull(reloaded);
			User carol = null;
			Assert.True(reloaded.GetUser("carol", ref carol));
			Assert.NotEqual("Verdana", carol.Settings.composeFont);
		}

		/// <summary>
		/// A user job whose item has no text for a parsed field ends that job only: the service (here the
		/// test process) lives on and the next job runs.
		/// </summary>
		[Fact]
		public void AFailingUserJobEndsOnlyThatJob()
		{
			string dave = "dave@" + TcpTestStore.Domain;
			GlobalUpdate[] first = { new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFontSize, "11") };
			Assert.NotNull(UpdateUntil(delegate { GlobalUpdater.UpdateUserSettings(first, dave); }, delegate(Domain d)
			{
				User user = null;
				return d.GetUser("dave", ref user) && user.Settings.composeFontSize == "11";
			}));
			while (GlobalUpdater.GetGlobalUpdateStatus().isRunning)
				Thread.Sleep(50);
			Thread.Sleep(200);
			GlobalUpdater.UpdateUserSettings(new GlobalUpdate[] { new GlobalUpdate(GlobalUserUpdateFieldType.HeaderDisplay, (string)null) }, dave);
			GlobalUpdate[] next = { new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFontSize, "13") };
			Assert.NotNull(UpdateUntil(delegate { GlobalUpdater.UpdateUserSettings(next, dave); }, delegate(Domain d)
			{
				User user = null;
				return d.GetUser("dave", ref user) && user.Settings.composeFontSize == "13";
			}));
		}

		/// <summary>
		/// The new-user defaults of a domain that has no users yet are changed and saved.
		/// </summary>
		[Fact]
		public void NewUserDefaultsOfADomainWithoutUsersAreChangedAndSaved()
		{
			Mailman mailman = TcpTestStore.Get();
			Assert.True(mailman.AddDomain("defaults.test", ""));
			try
			{
				GlobalUpdate[] items = { new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFont, "Verdana") };
				Domain reloaded = UpdateUntil(delegate { GlobalUpdater.UpdateAllUserSettings(items, "defaults.test", GlobalUserUpdateType.UserDefaults); }, delegate(Domain d)
				{
					return d.settings.NewUserDefaultSettings.composeFont == "Verdana";
				}, "defaults.test");
				Assert.NotNull(reloaded);
			}
			finally
			{
				mailman.DeleteDomain("defaults.test", true);
			}
		}
	}
}
