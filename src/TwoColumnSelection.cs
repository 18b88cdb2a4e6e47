/*
 * Scenario selection option whose label takes the given text and color. A click invokes the
 * callback stored at start.
 */
using System;
using UnityEngine;

public class TwoColumnSelection : ScenarioEngine.Selection
{
	[SerializeField] UITexture Texture;
	[SerializeField] UILabel label;
	Action callback;

	public override void OnStartSelection (ScenarioEngine.Layer parent, string text, Color color, Action callback, int maxSelection, int index)
	{
		// Shifts the option right by half its width.
		x += width / 2.0f;

		label.text = text;
		label.color = color;
		this.callback = callback;
	}

	void OnClick ()
	{
		// The callback is the one stored by the last OnStartSelection call.
		callback ();
	}

	public override void OnEndSelection ()
	{
	}
}
