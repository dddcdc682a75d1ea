/*
 * Lists six intrusion detection kinds, numbered 0 (DenialOfService) to 5 (Web).
 */
namespace EvbeDex.ZallaLio.Remoting {

  public enum IntrusionDetectionType {
  	DenialOfService,
  	EmailHarvesting,
  	InternalSpammer,
  	SMTP,
  	SmartBlocker,
  	Web
  }
}
