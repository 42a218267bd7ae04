/*
 * Starts or stops the level's simulation on each press and plays a matching sound, unless the last
 * StopSimulation call asked for silence. The public StopSimulation and StartSimulation only fire
 * the animator's Pressed trigger when the simulation is in the opposite state.
 */
using UnityEngine;

public class SimulateButton : ToggleButton
{
	bool silenceNextPress;
	bool winAnim;

	public override void Pressed(int state)
	{
		if (scene.Level.IsSimulating)
		{
			this.winAnim = false;
			scene.Level.StopSimulation(this.winAnim);
		}
		else
		{
			scene.Level.StartSimulation();
		}
		
		if (this.silenceNextPress)
		{
			// Clears the flag so only one press is silent; that press also skips the tutorial
			// check below.
			this.silenceNextPress = !this.silenceNextPress;
			return;
		}

		scene.AudioManager.Play(scene.Level.IsSimulating ?
			AudioManager.SoundType.PlayButton :
			AudioManager.SoundType.StopButton);

		// special case for tutorial mode
		
		if (scene.Outline.TutorialMode && scene.Outline.Step == 2)
		{
			scene.Outline.DisableTutorialMode();
		}
	}

	public void StopSimulation()
	{
		this.StopSimulation(false, false);
	}

	public void StopSimulation(bool silence, bool winAnim)
	{
		if (!scene.Level.IsSimulating)
		{
			return;
		}
		
		this.winAnim = winAnim;
		this.silenceNextPress = silence;
		// Stores the flags that the next Pressed call reads before firing the trigger.
		gameObject.GetComponent<Animator>().SetTrigger("Pressed");
	}

	public void StartSimulation()
	{
		if (scene.Level.IsSimulating)
		{
			return;
		}

		gameObject.GetComponent<Animator>().SetTrigger("Pressed");
	}

	public void Reset()
	{
		gameObject.GetComponent<Animator>().Play("Invisible1");
	}
}
