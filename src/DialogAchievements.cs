/*
 * Builds, once in the constructor, a table with every Achievements value's name and floored
 * percentage, so it shows progress as it stood when the dialog was made. Invisible padding sprites
 * line the names and percentages up in two columns. The spacer's final size then sets the panel
 * sprite behind them and the dialog's fit scale. The close button hides the dialog and is unhooked
 * on its first press.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists every achievement with its progress, for players not connected to the scores service.
/// </summary>
public class DialogAchievements : Dialog
{
	private const float TEXT_SCALE = 0.8f;

	private FSliceSprite _dialog;
	private FButtonScale _buttonClose;

	public DialogAchievements() : base("DialogAchievements")
	{
		_darkenBackground = true;
		_darkenColor = Defines.DIALOG_DARKEN_COLOR;

		FSpacer mainSpacer = new FSpacer(FSpacerType.Vertical);
		mainSpacer.spacing = Defines.GUI_SPACING * 0.5f;
		mainSpacer.marginTop = Defines.GUI_SPACING * 3;
		mainSpacer.marginBottom = Defines.GUI_SPACING * 3;
		mainSpacer.marginLeft = Defines.GUI_SPACING * 4;
		mainSpacer.marginRight = Defines.GUI_SPACING * 4;
		AddChild(mainSpacer);

		FLabel header = Effects.CreateHeader(TextManager.GetInstance().GetText("ACHIEVEMENTS"));
		mainSpacer.AddChild(header);

		List<FLabel> nameLabels = new List<FLabel>();
		List<FLabel> progressLabels = new List<FLabel>();
		float maxProgressWidth = 0;

		foreach (Achievements achievement in Enum.GetValues(typeof(Achievements)))
		{
			// Floored, so 99.9 shows as 99%, and only full progress gets the highlight colour.
			int progress = Mathf.FloorToInt(LocalAchievements.instance.GetProgress(achievement));

			FLabel labelName = new FLabel("Font", TextManager.GetInstance().GetText("ACHIEVEMENT_" + achievement.ToString().ToUpperInvariant()));
			labelName.scale = TEXT_SCALE;
			labelName.color = Defines.TEXT_COLOR;
			nameLabels.Add(labelName);

			FLabel labelProgress = new FLabel("Font", progress + "%");
			labelProgress.scale = TEXT_SCALE;
			labelProgress.color = progress >= 100 ? Defines.TEXT_HIGHSCORE_HIGHLIGHT_COLOR : Defines.URL_TEXT_COLOR;
			progressLabels.Add(labelProgress);

			maxProgressWidth = Mathf.Max(maxProgressWidth, labelProgress.textRect.width * labelProgress.scaleX);
		}

		// Names are shrunk where the line would not fit on the screen.
		float maxNameWidth = 0;
		// Room for a name: the screen width less the widest percentage and twelve spacings,
		// matching the four-spacing side margins and the four-spacing column gap.
		float nameWidthLeft = Futile.screen.width - Defines.GUI_SPACING * 12 - maxProgressWidth;

		foreach (FLabel labelName in nameLabels)
		{
			if (labelName.textRect.width * labelName.scaleX > nameWidthLeft)
			{
				Effects.ScaleToFitWidth(labelName, nameWidthLeft);
			}
			maxNameWidth = Mathf.Max(maxNameWidth, labelName.textRect.width * labelName.scaleX);
		}

		// Every line gets the same width, so the names and the percentages line up in columns.
		for (int i = 0; i < nameLabels.Count; i++)
		{
			FSpacer lineSpacer = new FSpacer(FSpacerType.Horizontal);
			lineSpacer.spacing = 0;

			lineSpacer.AddChild(nameLabels[i]);
			// Pads each name to the widest name plus the gap. With names 100 and 140 wide, the
			// shorter gets 40 plus the gap, so every percentage starts at the same x.
			AddDummyToSpacer(lineSpacer, maxNameWidth - nameLabels[i].textRect.width * nameLabels[i].scaleX + Defines.GUI_SPACING * 4);
			lineSpacer.AddChild(progressLabels[i]);
			// Pads each percentage to the widest one, so all lines have the same total width.
			AddDummyToSpacer(lineSpacer, maxProgressWidth - progressLabels[i].textRect.width * progressLabels[i].scaleX);

			lineSpacer.UpdatePositions();
			mainSpacer.AddChild(lineSpacer);
		}

		mainSpacer.UpdatePositions();

		_dialog = new FSliceSprite("Dialog", mainSpacer.width, mainSpacer.height, 10, 10, 10, 10);
		AddChild(_dialog);
		_dialog.MoveToBack();

		FitToScreen(mainSpacer.height);

		_buttonClose = new FButtonScale("Button_Close", 10);
		_buttonClose.SetColors(Defines.HEADER_TEXT_COLOR, Defines.TEXT_HIGHSCORE_HIGHLIGHT_COLOR);
		_buttonClose.hitRect = _buttonClose.hitRect.CloneWithExpansion(3);
		_buttonClose.data = "Close";
		// Puts the button in the panel's top right corner, three quarters of its size in from each
		// edge.
		_buttonClose.x = _dialog.width * 0.5f - _buttonClose.sprite.width * 0.75f;
		_buttonClose.y = _dialog.height * 0.5f - _buttonClose.sprite.height * 0.75f;
		mainSpacer.AddStaticChild(_buttonClose);

		// Header width allowed: the panel's width less two button widths and the button's inset.
		float widthLeft = _dialog.width - _buttonClose.sprite.width * 2.0f - _buttonClose.sprite.width * 0.75f;

		if (header.textRect.width * header.scaleX > widthLeft)
		{
			Effects.ScaleToFitWidth(header, widthLeft);
		}
	}

	private void AddDummyToSpacer(FSpacer spacer, float width)
	{
		FSprite dummy = new FSprite("Empty");
		dummy.width = width;
		dummy.alpha = 0.0f;
		spacer.AddChild(dummy);
	}

	public override void HandleAddedToStage()
	{
		_buttonClose.SignalRelease += HandleButtonRelease;

		base.HandleAddedToStage();
	}

	public override void HandleRemovedFromStage()
	{
		_buttonClose.SignalRelease -= HandleButtonRelease;

		base.HandleRemovedFromStage();
	}

	private void HandleButtonRelease(FButton button)
	{
		if (button == _buttonClose)
		{
			Hide(DialogAnimations.GrowShrinkAlpha);

			// Set after Hide starts. DialogClosed is only raised once the animation ends, so
			// listeners still read "Close".
			_lastPressedButtonData = button.data;

			_buttonClose.SignalRelease -= HandleButtonRelease;
		}
	}
}
