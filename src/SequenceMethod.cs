/// <summary>
/// The steps of MyroomScene's state machine: build the room, wait for taps, show the login and event popups.
/// </summary>
public enum SequenceMethod
{
	Init,
	Wait,
	Login,
}
