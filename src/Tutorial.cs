using UnityEngine;

/// <summary>
/// The hint shown above the first jump; its owner scales it in and out.
/// </summary>
public class Tutorial : FContainer
{
	private FLabel _label;

	public Tutorial()
	{
		_label = new FLabel("Font", TextManager.GetInstance().GetText("TUTORIAL"));
		_label.color = RXColor.GetColorFromHex(0x493432);
		Effects.ScaleToFitWidth(_label, Futile.screen.width - Defines.GUI_SPACING * 8.0f);
		AddChild(_label);
	}
}
