using Xunit;

// StateMachine as the scenes drive it (TitleScene.OnUpdateStart: Start(next) inside a handler, then
// step = -1 to idle the next state; GamePuzzle: Change(next) to run the next state in the same frame).
public class StateMachineTests
{
	enum Title { Start, Terms, Login, None }

	[Fact]
	public void StartSwitchesWithoutRunningChangeRunsInvokeRunsCurrent()
	{
		var state = new StateMachine<Title>();
		int terms = 0, login = 0, termsStepSeen = 0;
		state.Regist(Title.Start, () => { state.Start(Title.Terms); state.step = -1; });
		state.Regist(Title.Terms, () => { terms++; termsStepSeen = state.step; });
		state.Regist(Title.Login, () => { login++; state.step++; });

		state.Start(Title.Start);
		state.timer = 3f;
		state.Invoke();                     // Start's handler switches to Terms and idles it
		Assert.Equal(Title.Terms, state.state);
		Assert.Equal(0, terms);             // Start did not run Terms' handler
		Assert.Equal(-1, state.step);
		Assert.Equal(0f, state.timer);

		state.Invoke();                     // the next frame runs Terms, still idle
		Assert.Equal(1, terms);
		Assert.Equal(-1, termsStepSeen);

		state.Change(Title.Login);          // Change runs Login's handler at once, from step 0
		Assert.Equal(1, login);
		Assert.Equal(1, state.step);

		state.Start(Title.None);            // a state with no handler: Invoke does nothing
		state.Invoke();
		Assert.Equal(1, terms);
		Assert.Equal(1, login);
	}
}
