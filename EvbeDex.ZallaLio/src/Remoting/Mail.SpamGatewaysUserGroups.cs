using System;
using System.Collections.Generic;
using System.Collections;
using System.Management;

using EvbeDex.ZallaLio.Remoting.EmailReports;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Spam1;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.Remoting
{
  public partial class Mail : MarshalByRefObject, IMail
  {
    /// <summary>
    /// Does a complete replacement of the Global spam settings based on the passed in spam settings
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <param name="spamSettingsData">The SpamSettings replacement</param>
    public void SetGlobalSpamSettings(string sessionStr, SpamSettingsData spamSettingsData)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      mailman.settings.spamOutgoingBlockThreshold = spamSettingsData.spamOutgoingBlockThreshold;
      mailman.settings.spamOutgoingSpamBlockingEnabled = spamSettingsData.spamOutgoingBlockingEnabled;
      mailman.settings.spamSmtpBlockingEnabled = spamSettingsData.spamSmtpBlockingEnabled;
      mailman.settings.spamSmtpBlockThreshold = spamSettingsData.spamSmtpBlockThreshold;
      mailman.settings.spamCheckDecludeEnabled = spamSettingsData.spamCheckDecludeEnabled;
      mailman.settings.spamCheckDecludeEnabledOut = spamSettingsData.spamCheckDecludeEnabledOut;
      mailman.settings.spamCheckSpamAssassinEnabled = spamSettingsData.spamCheckSpamAssassinEnabled;
      mailman.settings.spamCheckSpamAssassinEnabledOut = spamSettingsData.spamCheckSpamAssassinEnabledOut;
      mailman.settings.spamCheckReverseDnsEnabled = spamSettingsData.spamCheckReverseDnsEnabled;
      mailman.settings.spamCheckReverseDnsSmtpEnabled = spamSettingsData.spamCheckReverseDnsSmtpEnabled;
      mailman.settings.spamCheckReverseDnsOutgoingSmtpEnabled = spamSettingsData.spamCheckReverseDnsOutgoingSmtpEnabled;
      mailman.settings.spamCheckReverseDnsWeight = spamSettingsData.spamCheckReverseDnsWeight;
      mailman.settings.spamCheckBayesianFilteringEnabled = spamSettingsData.spamCheckBayesianFilteringEnabled;
      mailman.settings.spamCheckOutBayesianFilteringEnabled = spamSettingsData.spamCheckOutBayesianFilteringEnabled;
      mailman.settings.spamCheckBayesianFilteringWeight = spamSettingsData.spamCheckBayesianFilteringWeight;
      mailman.settings.spfSettings = GetSPFSettings( spamSettingsData.spfSettings);
      mailman.settings.dkSettings = GetDKSettings(spamSettingsData.dkSettings);
      mailman.settings.dkMaxMessageSign = spamSettingsData.dkMaxMessageSign;
      mailman.settings.dkMaxMessageVerify = spamSettingsData.dkMaxMessageVerify;
      mailman.settings.dkMaxKeySize = spamSettingsData.dkMaxKeySize;
      mailman.settings.spamCheckAllowDomainOverride = spamSettingsData.spamCheckAllowDomainOverride;
      mailman.settings.spamCheckAllowUserOverride = spamSettingsData.spamCheckAllowUserOverride;
      mailman.settings.spamLevelLowWeight = spamSettingsData.spamLevelLowWeight;
      mailman.settings.spamLevelMedWeight = spamSettingsData.spamLevelMedWeight;
      mailman.settings.spamLevelHighWeight = spamSettingsData.spamLevelHighWeight;
      mailman.settings.spamMaxMBForBayesianStats = spamSettingsData.spamMaxMBForBayesianStats;
      mailman.settings.spamProcessBayesianStatsThreshold = spamSettingsData.spamProcessBayesianStatsThreshold;
      mailman.settings.skipIntraDomainSpamFiltering = spamSettingsData.skipIntraDomainSpamCheck;
      mailman.settings.bounceOutgoingBlocks = spamSettingsData.bounceOutgoingBlocks;
      mailman.settings.useProcFolder = spamSettingsData.useProcFolder;
      mailman.settings.skipSmtpWhiteListedIPSpamCheck = spamSettingsData.skipSmtpWhiteListedIPSpamCheck;
      mailman.settings.spamCheckDecludeRecommendedWeight_Low = spamSettingsData.spamCheckDecludeRecommendedWeight_Low;
      mailman.settings.spamCheckDecludeRecommendedWeight_Medium = spamSettingsData.spamCheckDecludeRecommendedWeight_Medium;
      mailman.settings.spamCheckDecludeRecommendedWeight_High = spamSettingsData.spamCheckDecludeRecommendedWeight_High;
      mailman.settings.spamCheckCustomHeaders = spamSettingsData.spamCheckCustomHeaders;
      mailman.settings.spamCheckOutCustomHeaders = spamSettingsData.spamCheckOutCustomHeaders;
      mailman.settings.customHeadersRules.Clear();
      foreach(CustomHeaderRule rule in spamSettingsData.customHeadersRules)
      {
        EvbeDex.ZallaLio.MailStore.CustomHeaderRule ruleToAdd = new EvbeDex.ZallaLio.MailStore.CustomHeaderRule();
        ruleToAdd.Guid = rule.Guid;
        ruleToAdd.Header = rule.Header;
        ruleToAdd.Value = rule.Value;
        ruleToAdd.Weight = rule.Weight;
        mailman.settings.customHeadersRules.Add(ruleToAdd);
      }

      mailman.settings.spamCheckSpamAssassinFailuresBeforeRestart = spamSettingsData.spamCheckSpamAssassinFailuresBeforeRestart;
      mailman.settings.spamCheckSpamAssassinCheckTimeout = spamSettingsData.spamCheckSpamAssassinCheckTimeout;
      mailman.settings.spamCheckClamDFailuresBeforeRestart = spamSettingsData.spamCheckClamDFailuresBeforeRestart;
      mailman.settings.spamCheckClamDTimeout = spamSettingsData.spamCheckClamDTimeout;
      mailman.settings.spamCheckSpamAssassinTimeout = spamSettingsData.spamCheckSpamAssassinTimeout;
      mailman.settings.spamCheckSpamAssassinAttempts = spamSettingsData.spamCheckSpamAssassinAttempts;
      mailman.settings.spamCheckSpamAssassinMaxSize = spamSettingsData.spamCheckSpamAssassinMaxSize;
      mailman.settings.spamCheckSpamAssassinRecommendedWeight_Low = spamSettingsData.spamCheckSpamAssassinRecommendedWeight_Low;
      mailman.settings.spamCheckSpamAssassinRecommendedWeight_Medium = spamSettingsData.spamCheckSpamAssassinRecommendedWeight_Medium;
      mailman.settings.spamCheckSpamAssassinRecommendedWeight_High = spamSettingsData.spamCheckSpamAssassinRecommendedWeight_High;
      mailman.settings.spamCheckSpamAssassinIP = spamSettingsData.spamCheckSpamAssassinIP;
      mailman.settings.spamCheckSpamAssassinPort = spamSettingsData.spamCheckSpamAssassinPort;
      mailman.settings.spamCheckSpamAssassinMultithread = spamSettingsData.spamCheckSpamAssassinMultithread;
      Queue<SpamAssassinVars> sQueue = new Queue<SpamAssassinVars>();
      for (int i = 0; i < spamSettingsData.SAServers.Length; i++)
      {
        SpamAssassinVars sv = new SpamAssassinVars(spamSettingsData.SAServers[i].SpamAssassinServerName, spamSettingsData.SAServers[i].SpamAssassinIP, spamSettingsData.SAServers[i].SpamAssassinPort, spamSettingsData.SAServers[i].SpamAssassinMultithread, spamSettingsData.SAServers[i].Enabled, spamSettingsData.SAServers[i].DownTime);
        sQueue.Enqueue(sv);
      }
      mailman.settings.spamAssassinServers = sQueue;
      mailman.settings.spamCheckClamDEnabled = spamSettingsData.spamCheckClamDEnabled;
      mailman.settings.spamCheckClamDRemote = spamSettingsData.spamCheckClamDRemote;
      mailman.settings.spamCheckClamDIP = spamSettingsData.spamCheckClamDIP;
      mailman.settings.spamCheckClamDPort = spamSettingsData.spamCheckClamDPort;
      mailman.settings.spamCheckClamDVirusDefs = spamSettingsData.spamCheckClamDVirusDefs;
      mailman.settings.spamLevelLowAction = new MailStore.ContentFilterAction2(false, spamSettingsData.spamLevelLowAction.type.ToString(), spamSettingsData.spamLevelLowAction.argument);
      mailman.settings.spamLevelMedAction = new MailStore.ContentFilterAction2(false, spamSettingsData.spamLevelMedAction.type.ToString(), spamSettingsData.spamLevelMedAction.argument);
      mailman.settings.spamLevelHighAction = new MailStore.ContentFilterAction2(false, spamSettingsData.spamLevelHighAction.type.ToString(), spamSettingsData.spamLevelHighAction.argument);
      mailman.settings.spamCheckTimeout = spamSettingsData.timeOut;

      //we don't have functionality in place to turn SpamChecks on or off so we will set the enabled feilds here based on reverse DNS enabled and bayesian enabled
      foreach (SpamCheck check in mailman.settings.SpamChecks)
      {
        switch (check.name.ToUpperInvariant())
        {
            case "BAYESIAN FILTERING":
            check.enabled = spamSettingsData.spamCheckBayesianFilteringEnabled;
              break;
            case "REVERSE DNS LOOKUP":
            check.enabled = spamSettingsData.spamCheckReverseDnsEnabled;
            check.smtpEnabledOut = spamSettingsData.spamCheckReverseDnsOutgoingSmtpEnabled;
              break;
        }
      }

      //process our ip4r lookups
      Ip4rLookup[] tempIp4r = new Ip4rLookup[spamSettingsData.ip4rLookups.Length];
      for (int i = 0; i < spamSettingsData.ip4rLookups.Length; i++)
      {
        tempIp4r[i] = new Ip4rLookup(spamSettingsData.ip4rLookups[i].name, spamSettingsData.ip4rLookups[i].domainLookup.ToLowerInvariant().Replace("http://", ""),
                                   spamSettingsData.ip4rLookups[i].description);

        tempIp4r[i].weight = spamSettingsData.ip4rLookups[i].weight;
        tempIp4r[i].enabled = spamSettingsData.ip4rLookups[i].enabled;
        tempIp4r[i].smtpEnabled = spamSettingsData.ip4rLookups[i].smtpEnabled;
        tempIp4r[i].smtpEnabledOut = spamSettingsData.ip4rLookups[i].smtpEnabledOut;
      }

      mailman.settings.spamIp4rLookups = tempIp4r;

      mailman.settings.Save();
    }

    /// <summary>
    /// Gets an array of all of the available spam checks
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <returns>An array of available spam checks</returns>
    public SpamCheckData[] GetAvailableSpamChecks(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      ArrayList tempList = new ArrayList();
      SpamCheck[] checkArr = (SpamCheck[])mailman.settings.SpamChecks.Clone();
      foreach (SpamCheck check in checkArr)
      {
        SpamCheckData sc = new SpamCheckData(check.name, check.description, 0);
        sc.Weight = check.weight;
        if (check.enabled)
        {
          tempList.Add(sc);
        }
      }
      return (SpamCheckData[])tempList.ToArray(typeof(SpamCheckData));
    }

    /// <summary>
    /// Gets the smarthost server(s)
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <returns>An array of the smarthost server(s)</returns>
    public string[] GetSmarthostServers(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      return mailman.settings.smarthostServers;
    }

    /// <summary>
    /// Sets the smarthost server(s) to the passed in array and then saves the settings
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <param name="servers">The new smarthost server(s)</param>
    public void SetSmarthostServers(string sessionStr, string[] servers)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      mailman.settings.smarthostServers = servers;
      mailman.settings.Save();
    }

    /// <summary>
    /// Get the current 'Greylisting bypass' array
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <returns>An array of the current greylisting bypass(s)</returns>
    public string[] GetGreyListBypass(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      return mailman.GreyListBypassArr;
    }

    /// <summary>
    /// Completely replaces the current greylisting bypass(s) with the one(s) passed in
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <param name="newBypassArr">The array of greylisting bypasses to replace the current one(s)</param>
    public void SetGreyListBypass(string sessionStr, string[] newBypassArr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      mailman.SetGreyListBypass(newBypassArr);
    }

    /// <summary>
    /// Gets the domain archive rules
    /// </summary>
    /// <returns>The domain archive rules</returns>
    public MessageArchiveRule[] GetDomainArchiveRules(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      return GetDomainArchiveRules();
    }

    /// <summary>
    /// Updates the domainArchiverules from the domaincollection with the passed in array
    /// </summary>
    /// <param name="archiveRules"></param>
    public void SetDomainArchiveRules(string sessionStr, MessageArchiveRule[] archiveRules)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      mailman.settings.domainArchiveRules = GetDomainArchiveRules(archiveRules);
      mailman.settings.Save();
    }

    /// <summary>
    /// Checks if the path on the local machine is valid and writeable
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public bool VerifyPath(string sessionStr, string path)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      try
      {
        if (!System.IO.Directory.Exists(path))
        {
          System.IO.Directory.CreateDirectory(path);
        }
      }
      catch {return false;}
      return true;
    }    

    /// <summary>
    /// Converts an array of interface archive rules to a array of base archive rules
    /// </summary>
    /// <param name="srcArchiveRules"></param>
    /// <returns></returns>
    private EvbeDex.ZallaLio.MailStore.MessageArchiveRule[] GetDomainArchiveRules(MessageArchiveRule[] srcArchiveRules)
    {
      EvbeDex.ZallaLio.MailStore.MessageArchiveRule[] tempArchiveRules = new EvbeDex.ZallaLio.MailStore.MessageArchiveRule[srcArchiveRules.Length];
      for (int i = 0; i < srcArchiveRules.Length; i++)
      {
        tempArchiveRules[i] = new EvbeDex.ZallaLio.MailStore.MessageArchiveRule();
        tempArchiveRules[i].domain = srcArchiveRules[i].domain;
        tempArchiveRules[i].archivePath = srcArchiveRules[i].archivePath;
        tempArchiveRules[i].outgoing = srcArchiveRules[i].outgoing;
        tempArchiveRules[i].incoming = srcArchiveRules[i].incoming;
      }
      return tempArchiveRules;
    }

    /// <summary>
    /// Converts an array of base archive rules to an array of interface archive rules
    /// </summary>
    /// <returns></returns>
    private MessageArchiveRule[] GetDomainArchiveRules()
    {
      EvbeDex.ZallaLio.MailStore.MessageArchiveRule[] srcArchiveRules = (EvbeDex.ZallaLio.MailStore.MessageArchiveRule[])mailman.settings.domainArchiveRules.Clone();
      MessageArchiveRule[] tempArchiveRules = new MessageArchiveRule[srcArchiveRules.Length];
      for (int i = 0; i < srcArchiveRules.Length; i++)
      {
        tempArchiveRules[i]= new MessageArchiveRule();
        tempArchiveRules[i].domain = srcArchiveRules[i].domain;
        tempArchiveRules[i].archivePath = srcArchiveRules[i].archivePath;
        tempArchiveRules[i].outgoing = srcArchiveRules[i].outgoing;
        tempArchiveRules[i].incoming = srcArchiveRules[i].incoming;
      }
      return tempArchiveRules;
    }

    public void SendEmailReport( string sessionStr, string id ) {

      if ( !RemoteSecurity.IsSessionValid( sessionStr ) ) {
        throw new SessionTimeOutException();
      }

      EmailReportProcessor.ManualSendEmailReport( "", id );
    }

    public EmailReport[] GetEmailReports(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      return ConvertReports(mailman.EmailReports.EmailReports);
    }

    public EmailReport GetEmailReport(string sessionStr, string id)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      EvbeDex.ZallaLio.MailStore.Stats.EmailReport report = mailman.EmailReports.GetReport(id);
      if (report == null)
      {
        throw new Exception(string.Format("The email report with id '{0}' does not exist", id));
      }
      else
      {
        return ConvertReport(report);
      }
    }

    public void AddEmailReport(string sessionStr, EmailReport report)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      EvbeDex.ZallaLio.MailStore.Stats.EmailReport tempReport = ConvertReport(report);

      mailman.EmailReports.AddReport(tempReport);
      mailman.SaveReports();

      EvbeDex.ZallaLio.MailServer.reportManager.AddEmailReport("", tempReport.id, tempReport.frequency);
    }

    public void UpdateEmailReport(string sessionStr, EmailReport report)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      EvbeDex.ZallaLio.MailStore.Stats.EmailReport tempReport = ConvertReport(report);

      mailman.EmailReports.UpdateEmailReport(tempReport);
      mailman.SaveReports();

      EvbeDex.ZallaLio.MailServer.reportManager.UpdateEmailReport(report.id, tempReport.frequency);
    }

    public void RemoveEmailReport(string sessionStr, string id )
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      mailman.EmailReports.RemoveReport(id);
      mailman.SaveReports();

      EvbeDex.ZallaLio.MailServer.reportManager.RemoveEmailReport(id);
    }

    private EmailReport[] ConvertReports(EvbeDex.ZallaLio.MailStore.Stats.EmailReport[] srcReports)
    {
      List<EmailReport> tempList = new List<EmailReport>();

      foreach (EvbeDex.ZallaLio.MailStore.Stats.EmailReport report in srcReports)
      {
        tempList.Add(ConvertReport(report));
      }

      return tempList.ToArray();
    }

    private EvbeDex.ZallaLio.MailStore.Stats.EmailReport[] ConvertReports(EmailReport[] srcReports)
    {
      List<EvbeDex.ZallaLio.MailStore.Stats.EmailReport> tempList = new List<EvbeDex.ZallaLio.MailStore.Stats.EmailReport>();

      foreach (EmailReport report in srcReports)
      {
        tempList.Add(ConvertReport(report));
      }
      return tempList.ToArray();
    }

    private EmailReport ConvertReport(EvbeDex.ZallaLio.MailStore.Stats.EmailReport srcReport)
    {
      EmailReport tempreport = new EmailReport();

      tempreport.id = srcReport.id;
      tempreport.defaultDateRange = srcReport.defaultDateRange;
      tempreport.emailFormat = srcReport.emailFormat;
      tempreport.frequency = srcReport.frequency;
      tempreport.idReport = srcReport.idReport;
      tempreport.message = srcReport.message;
      tempreport.name = srcReport.name;
      tempreport.sendCc = srcReport.sendCc;
      tempreport.sendTo = srcReport.sendTo;
      tempreport.subject = srcReport.subject;
      tempreport.useCharts = srcReport.useCharts;

      return tempreport;
    }

    private EvbeDex.ZallaLio.MailStore.Stats.EmailReport ConvertReport(EmailReport srcReport)
    {
      EvbeDex.ZallaLio.MailStore.Stats.EmailReport tempreport = new EvbeDex.ZallaLio.MailStore.Stats.EmailReport();
      tempreport.id = srcReport.id;
      tempreport.defaultDateRange = srcReport.defaultDateRange;
      tempreport.emailFormat = srcReport.emailFormat;
      tempreport.frequency = srcReport.frequency;
      tempreport.idReport = srcReport.idReport;
      tempreport.message = srcReport.message;
      tempreport.name = srcReport.name;
      tempreport.sendCc = srcReport.sendCc;
      tempreport.sendTo = srcReport.sendTo;
      tempreport.subject = srcReport.subject;
      tempreport.useCharts = srcReport.useCharts;
      return tempreport;
    }

    #region Gateway Methods
    public Gateway[] GetGatewayList(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      EvbeDex.ZallaLio.MailStore.Gateway[] srcGateways = mailman.settings.gatewayCollection.Gateways;
      Gateway[] tempGateways = new Gateway[srcGateways.Length];
      for (int i = 0; i < srcGateways.Length; i++)
      {
        tempGateways[i] = ConvertGateway(srcGateways[i]);
      }
      

      return tempGateways;
    }

    public Gateway GetGateway(string sessionStr, string guid)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      EvbeDex.ZallaLio.MailStore.Gateway srcGateway = mailman.settings.gatewayCollection.GetGateway(guid);
      return ConvertGateway(srcGateway);
    }

    public void AddGateway(string sessionStr, Gateway gateway)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      EvbeDex.ZallaLio.MailStore.Gateway tempGateway = ConvertGateway(gateway);

      mailman.settings.gatewayCollection.AddGateway(tempGateway);
      mailman.settings.Save();
    }

    public void UpdateGateway(string sessionStr, Gateway gateway)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      EvbeDex.ZallaLio.MailStore.Gateway tempGateway = ConvertGateway(gateway);

      mailman.settings.gatewayCollection.UpdateGateway(tempGateway);
      mailman.settings.Save();
    }

    public void RemoveGateway(string sessionStr, string guid)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      mailman.settings.gatewayCollection.RemoveGateway(guid);
      mailman.settings.Save();
    }

    /// <summary>
    /// Converts a mailman.dll gateway into a remotingComponent.dll gateway
    /// </summary>
    /// <param name="srcGateway"></param>
    /// <returns>A converted Gateway</returns>
    private Gateway ConvertGateway(EvbeDex.ZallaLio.MailStore.Gateway srcGateway)
    {
      if (srcGateway == null)
      {
        return null;
      }

      Gateway tempGateway = new Gateway();
      tempGateway.guid = srcGateway.guid;
      tempGateway.address = srcGateway.address;
      tempGateway.enabled = srcGateway.enabled;
      tempGateway.priorityLow = srcGateway.priorityLow;
      tempGateway.priorityHigh = srcGateway.priorityHigh;
      tempGateway.isZallaLioServer = srcGateway.isZallaLioServer;
      tempGateway.smPassword = srcGateway.smPassword;
      tempGateway.smUserName = srcGateway.smUserName;
      tempGateway.smUrl = srcGateway.smUrl;
      tempGateway.shouldAuthenticate = srcGateway.shouldAuthenticate;
      tempGateway.authPassword = srcGateway.authPassword;
      tempGateway.authUsername = srcGateway.authUsername;
      return tempGateway;
    }

    /// <summary>
    /// Converts a remotingComponent.dll gateway into a mailman.dll gateway
    /// </summary>
    /// <param name="srcGateway"></param>
    /// <returns>A converted Gateway</returns>
    private EvbeDex.ZallaLio.MailStore.Gateway ConvertGateway(Gateway srcGateway)
    {
      if (srcGateway == null)
      {
        return null;
      }

      EvbeDex.ZallaLio.MailStore.Gateway tempGateway = new EvbeDex.ZallaLio.MailStore.Gateway();
      tempGateway.guid = srcGateway.guid;
      tempGateway.address = srcGateway.address;
      tempGateway.enabled = srcGateway.enabled;
      tempGateway.priorityLow = srcGateway.priorityLow;
      tempGateway.priorityHigh = srcGateway.priorityHigh;
      tempGateway.isZallaLioServer = srcGateway.isZallaLioServer;
      tempGateway.smPassword = srcGateway.smPassword;
      tempGateway.smUserName = srcGateway.smUserName;
      tempGateway.smUrl = srcGateway.smUrl;
      tempGateway.shouldAuthenticate = srcGateway.shouldAuthenticate;
      tempGateway.authPassword = srcGateway.authPassword;
      tempGateway.authUsername = srcGateway.authUsername;
      return tempGateway;
    }
    #endregion

    #region UserGroup Methods
    //Methods to work with UserGroups
    /// <summary>
    /// Get the UserGroupCollection
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <param name="domainName">The domain name</param>
    /// <returns>The UserGroupCollection</returns>
    public UserGroupCollection GetUserGroupCollection(string sessionStr, string domainName)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      Domain d = null;
      if (!mailman.GetDomain(domainName, out d))
      {
        throw new Exception("Domain does not exist.");
      }

      return ObjectTranslator.ToRemotingUserGroupCollection(d.UserGroups.CustomUserGroups);
    }

    /// <summary>
    /// Returns the requested UserGroup
    /// </summary>
    /// <param name="domainName"></param>
    /// <param name="guid"></param>
    /// <returns></returns>
    public UserGroup GetUserGroup(string sessionStr, string domainName, string guid)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      Domain d = null;
      if (!mailman.GetDomain(domainName, out d))
      {
        throw new Exception("Domain does not exist.");
      }

      EvbeDex.ZallaLio.MailStore.UserGroup ug = d.UserGroups.GetUserGroup(guid);
      if (ug == null)
      {
        throw new Exception("The requested UserGroup does not exist.");
      }

      return ObjectTranslator.ToRemotingUserGroups(new EvbeDex.ZallaLio.MailStore.UserGroup[] { ug })[0];
    }

    /// <summary>
    /// Gets all of the UserGroups for a user
    /// </summary>
    /// <param name="domainName">The domain</param>
    /// <param name="userName">The user</param>
    /// <param name="includeUserNames">True if user names should be included in the usergroups that are returned</param>
    /// <returns>The UserGroups</returns>
    public UserGroup[] GetUserGroupsByUser(string sessionStr, string domainName, string userName, bool includeUserNames)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      Domain d = null;
      if (!mailman.GetDomain(domainName, out d))
      {
        throw new Exception("Domain does not exist");
      }

      User u = null;
      if (!d.GetUser(userName, ref u))
      {
        throw new Exception("User does not exist");
      }

      EvbeDex.ZallaLio.MailStore.UserGroup[] groups = d.UserGroups.GetUserGroupsContainingUser(userName, u.Security.isDomainAdmin);
      UserGroup[] tempGroup = ObjectTranslator.ToRemotingUserGroups(groups);

      if (!includeUserNames)
      {
        foreach (UserGroup group in tempGroup)
        {
          group.userNames = new string[0];
        }
      }

      return tempGroup;
    }

    /// <summary>
    /// Updates a custom user group with the new values
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <param name="domainName">The domain name the user group belongs to</param>
    /// <param name="userGroup">The user group to update</param>
    public void UpdateUserGroup(string sessionStr, string domainName, UserGroup userGroup)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      Domain d = null;
      if (!mailman.GetDomain(domainName, out d))
      {
        throw new Exception("Domain does not exist.");
      }

      CustomUserGroup ug = d.UserGroups.GetCustomUserGroup(userGroup.guid);
      if (ug == null)
      {
        throw new Exception("The requested UserGroup does not exist.");
      }

      ug.Name = userGroup.name;
      ug.UserNames = userGroup.userNames;

      d.SaveUserGroupCollection();
    }

    /// <summary>
    /// Adds a custom user group
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <param name="domainName">The domain name</param>
    /// <param name="userGroupToAdd">The user group to add</param>
    public void AddUserGroup(string sessionStr, string domainName, UserGroup userGroupToAdd)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      Domain d = null;
      if (!mailman.GetDomain(domainName, out d))
      {
        throw new Exception("Domain does not exist.");
      }

      CustomUserGroup userGroup = new CustomUserGroup(userGroupToAdd.name, userGroupToAdd.userNames);

      d.UserGroups.AddUserGroup(userGroup);
      d.SaveUserGroupCollection();
    }

    /// <summary>
    /// Remove a custom user group
    /// </summary>
    /// <param name="sessionStr">The string to use to validate against the RemoteSessionCollection</param>
    /// <param name="domainName">The domain name</param>
    /// <param name="guid">The guid of the group to remove</param>
    public void RemoveUserGroup(string sessionStr, string domainName, string guid)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }

      Domain d = null;
      if (!mailman.GetDomain(domainName, out d))
      {
        throw new Exception("Domain does not exist.");
      }

      d.UserGroups.RemoveUserGroup(guid);
      d.SaveUserGroupCollection();
    }
    #endregion

    #region LDAP Methods
    //Methods used for LDAP

    /// <summary>
    /// Gets the LDAP groups for a certain domain
    /// </summary>
    /// <param name="domain">The domain</param>
    /// <returns>An array of the LDAP groups that belong to the passed in domain</returns>
    public LDAP_Group[] LDAP_GetGroups(string sessionStr, string domain)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      // Get the groups
      LdapGroup[] mailGroups = Mailman.Get().LDAP_Config.GetGroups(domain);

      // Convert to remoting (have to do the domains, annoying, but eh)
      ArrayList params_groups = new ArrayList();
      foreach (LdapGroup mailGroup in mailGroups)
      {
        ArrayList params_domains = new ArrayList();
        foreach (Domain dom in mailGroup.Domains)
        {
          params_domains.Add(dom.name);
        }
        params_groups.Add(new LDAP_Group(mailGroup.UniqueID, mailGroup.Name, mailGroup.Password, params_domains.ToArray(typeof(string)) as string[], mailGroup.Comment));
      }

      return params_groups.ToArray(typeof(LDAP_Group)) as LDAP_Group[];
    }

    /// <summary>
    /// Get the Default groups domains for LDAP
    /// </summary>
    /// <returns></returns>
    public string[] LDAP_GetDefaultGroupDomains(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      return Mailman.Get().LDAP_Config.DefaultGroupDomains;
    }

    /// <summary>
    /// Updated the Default groups domains for LDAP
    /// </summary>
    /// <param name="domains"></param>
    public void LDAP_UpdateDefaultGroupDomains(string sessionStr, string[] domains)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      Mailman.Get().LDAP_Config.UpdateDefaultGroupDomains(domains);
    }

    /// <summary>
    /// Checks to see if anonymous LDAP connections are allowed
    /// </summary>
    /// <returns></returns>
    public bool LDAP_IsAnonymousAccessEnabled(string sessionStr)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      return Mailman.Get().LDAP_Config.AnonymousAccessEnabled;
    }

    /// <summary>
    /// Sets whether or not anonymous LDAP connections are allowed
    /// </summary>
    /// <param name="enabled"></param>
    public void LDAP_SetAnonymousAccess(string sessionStr, bool enabled)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      Mailman.Get().LDAP_Config.AnonymousAccessEnabled = enabled;
    }

    /// <summary>
    /// Gets all of the LDAP groups that aren't for a certain domain
    /// </summary>
    /// <param name="domain">The domain</param>
    /// <returns>An array of the LDAP groups that don't belong to the passed in domain</returns>
    public LDAP_Group[] LDAP_GetOtherGroups(string sessionStr, string domain)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      // Get the groups
      LdapGroup[] mailGroups = Mailman.Get().LDAP_Config.GetOtherGroups(domain);

      // Convert to remoting (have to do the domains, annoying, but eh)
      ArrayList params_groups = new ArrayList();
      foreach (LdapGroup mailGroup in mailGroups)
      {
        ArrayList params_domains = new ArrayList();
        foreach (Domain dom in mailGroup.Domains)
        {
          params_domains.Add(dom.name);
        }
        params_groups.Add(new LDAP_Group(mailGroup.UniqueID, mailGroup.Name, mailGroup.Password, params_domains.ToArray(typeof(string)) as string[], mailGroup.Comment));
      }

      return params_groups.ToArray(typeof(LDAP_Group)) as LDAP_Group[];
    }

    /// <summary>
    /// Gets a specific LDAP group
    /// </summary>
    /// <param name="groupID">The unique group identifier</param>
    /// <returns>The LDAP group for the passed in unique identifier</returns>
    public LDAP_Group LDAP_GetGroup(string sessionStr, string groupID)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      LdapGroup mailGroup = Mailman.Get().LDAP_Config.GetGroup(groupID);
      if (mailGroup == null)
      {
        return null;
      }

      ArrayList params_domains = new ArrayList();
      foreach (Domain dom in mailGroup.Domains)
      {
        params_domains.Add(dom.name);
      }
      return new LDAP_Group(mailGroup.UniqueID, mailGroup.Name, mailGroup.Password, params_domains.ToArray(typeof(string)) as string[], mailGroup.Comment);
    }

    /// <summary>
    /// Add a LdapGroup
    /// </summary>
    /// <param name="group">The LdapGroup to add</param>
    public void LDAP_AddGroup(string sessionStr, LDAP_Group group)
    {
      if (!RemoteSecurity.IsSessionValid(sessionStr))
      {
        throw new SessionTimeOutException();
      }
      // Need to convert over the domains
      ArrayList params_domains = new ArrayList();
      if (group.Domains != null)
      {
        foreach (string domain_name in group.Domains)
        {
          Domain d = null;

          Mailman.Get().GetDomain(domain_name, out d);
          if (d == null)
            throw new Exception(string.Format("Domain {0} does not exist.", domain_name));

          params_domains.Add(d);
        }
      }

      // Make the object we want to send and add it
      LdapGroup mailGroup = new LdapGroup(null, group.Name, group.Password, params_domains.ToArray(typeof(Domain)) as Domain[], group.Comment);
      Mailman.Get().LDAP_Config.AddGroup(mailGroup);
    }
    #endregion
  }
}
