/*
 * Shows a fixed credits dialog: role and name lines stacked in a vertical spacer, a background
 * sized to them, a close button in the top-right corner and a faded label in the bottom-right
 * corner. The close button hides the dialog and records its data. Its subscription is dropped both
 * on close and when the dialog leaves the stage.
 */
using UnityEngine;

public class DialogCredits : Dialog
{
	private FSliceSprite _dialog;
	private FButtonScale _buttonClose;
		
	public DialogCredits() : base("DialogCredits")
	{		
		_darkenBackground = true;
		_darkenColor = Defines.DIALOG_DARKEN_COLOR;

		FSpacer mainSpacer = new FSpacer(FSpacerType.Vertical);
		mainSpacer.spacing = Defines.GUI_SPACING;
		mainSpacer.marginTop = Defines.GUI_SPACING * 3;
		mainSpacer.marginBottom = Defines.GUI_SPACING * 1;
		mainSpacer.marginLeft = Defines.GUI_SPACING * 3;
		mainSpacer.marginRight = Defines.GUI_SPACING * 3;
		AddChild(mainSpacer);
		
		FLabel header = Effects.CreateHeader(TextManager.GetInstance().GetText("CREDITS"));
		mainSpacer.AddChild(header);
		
		AddLineToSpacer(mainSpacer, TextManager.GetInstance().GetText("CREDITS_DEVELOPED_BY"), "JalneRen", null);
		AddLineToSpacer(mainSpacer, TextManager.GetInstance().GetText("CREDITS_PUBLISHED_BY"), "Telbetor", null);
		AddLineToSpacer(mainSpacer, TextManager.GetInstance().GetText("CREDITS_GRAPHIC_DESIGN"), "Alex Sample", null);
		AddLineToSpacer(mainSpacer, TextManager.GetInstance().GetText("CREDITS_MADE_IN_UNITY"), TextManager.GetInstance().GetText("CREDITS_WITH_FUTILE"), null);
		AddLineToSpacer(mainSpacer, "(c) JalneRen 2016", null, null);
		AddLineToSpacer(mainSpacer, " ", null, null);
		
		mainSpacer.UpdatePositions();
		
		_dialog = new FSliceSprite("Dialog", mainSpacer.width, mainSpacer.height, 10, 10, 10, 10);
		AddChild(_dialog);
		_dialog.MoveToBack();

		// FitToScreen receives the content height measured after layout.
		FitToScreen(mainSpacer.height);
		
		_buttonClose = new FButtonScale("Button_Close", 10);
		_buttonClose.SetColors(Defines.HEADER_TEXT_COLOR, Defines.TEXT_HIGHSCORE_HIGHLIGHT_COLOR);
		_buttonClose.hitRect = _buttonClose.hitRect.CloneWithExpansion(3);
		_buttonClose.data = "Close";
		// Insets the close button from the top-right corner by three quarters of its size.
		_buttonClose.x = _dialog.width * 0.5f - _buttonClose.sprite.width * 0.75f;
		_buttonClose.y = _dialog.height * 0.5f - _buttonClose.sprite.height * 0.75f;
		mainSpacer.AddStaticChild(_buttonClose);
		
		// Width left for the header after room is taken for the close button. A header wider than
		// this is squeezed horizontally.
		float widthLeft = _dialog.width - _buttonClose.sprite.width * 2.0f - _buttonClose.sprite.width * 0.75f;
		
		if(header.textRect.width > widthLeft)
		{
			header.scaleX = widthLeft / header.textRect.width * 2.0f;
		}
		
		FLabel versionLabel = new FLabel("Font", "1.2");
		// Anchored to the bottom-right corner, with a margin of two spacings on the right and one
		// below.
		versionLabel.x = _dialog.width * 0.5f - versionLabel.textRect.width * 0.5f - Defines.GUI_SPACING * 2.0f;
		versionLabel.y = -_dialog.height * 0.5f + versionLabel.textRect.height * 0.5f + Defines.GUI_SPACING * 1.0f;
		versionLabel.color = Defines.URL_TEXT_COLOR;
		versionLabel.alpha = 0.35f;
		mainSpacer.AddStaticChild(versionLabel);
	}

	/// <summary>
	/// Stacks the role label with an optional name line and link line. A null name or url leaves
	/// that line out.
	/// </summary>
	private void AddLineToSpacer(FSpacer spacer, string job, string name, string url)
	{
		FSpacer subSpacer = new FSpacer(FSpacerType.Vertical);
		
		FLabel labelJob = new FLabel("Font", job);
		labelJob.color = Defines.CREDIT_TEXT_COLOR;
		subSpacer.AddChild(labelJob);
		
		if(name != null)
		{
			FLabel labelName = new FLabel("Font", name);
			labelName.color = Defines.TEXT_COLOR;
			subSpacer.AddChild(labelName);
		}
		
		if(url != null)
		{
			FLabel labelUrl = new FLabel("Font", url);
			labelUrl.color = Defines.URL_TEXT_COLOR;
			subSpacer.AddChild(labelUrl);
		}
		
		spacer.AddChild(subSpacer);
		
		subSpacer.UpdatePositions();
	}
	
	public override void HandleAddedToStage()
	{
		_buttonClose.SignalRelease += HandleButtonRelease;

		base.HandleAddedToStage();
	}
	
	public override void HandleRemovedFromStage()
	{
		// Removing a handler that was already removed on close does nothing in C#, so both paths
		// can run.
		_buttonClose.SignalRelease -= HandleButtonRelease;

		base.HandleRemovedFromStage();
	}
	
	private void HandleButtonRelease(FButton button)
	{
		if(button == _buttonClose)
		{
			Hide(DialogAnimations.GrowShrinkAlpha);
			
			_lastPressedButtonData = button.data;
			
			if(_buttonClose != null)
			{
				_buttonClose.SignalRelease -= HandleButtonRelease;
			}
		}
	}
}
