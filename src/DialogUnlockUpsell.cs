/*
 * Shows a framed dialog with a header, wrapped text and an unlock button, plus a close button
 * pinned in the frame's top-right corner. Pressing either button hides the dialog and stores that
 * button's data, "Unlock" or "Close", in _lastPressedButtonData. The handlers are attached when
 * the dialog is added to the stage and detached when it is removed. Update passes the frame time
 * to the unlock button.
 */
using GameBasics;
using UnityEngine;

public class DialogUnlockUpsell : Dialog {
	private FSliceSprite _dialog;
	private FLabelWrap _text;
	private FButtonScale _buttonClose;
	private ButtonExtra _buttonUnlock;

	public DialogUnlockUpsell() : base("DialogUnlockUpsell") {
		_darkenBackground = true;
		_darkenColor = Defines.DIALOG_DARKEN_COLOR;
			
		FSpacer mainSpacer = new FSpacer(FSpacerType.Vertical, false);
		mainSpacer.spacing = Defines.GUI_SPACING;
		mainSpacer.marginTop = Defines.GUI_SPACING * 3;
		mainSpacer.marginBottom = Defines.GUI_SPACING * 3;
		mainSpacer.marginLeft = Defines.GUI_SPACING * 3;
		mainSpacer.marginRight = Defines.GUI_SPACING * 3;
		AddChild(mainSpacer);
			
		FLabel header = Effects.CreateHeader(TextManager.GetInstance().GetText("NEW_CHARACTER"));
		mainSpacer.AddChild(header);
		
		_text = new FLabelWrap("Font", TextManager.GetInstance().GetText("UNLOCK_TEXT"), Futile.screen.width - Defines.GUI_SPACING * 8);
		_text.color = Defines.TEXT_COLOR;
		mainSpacer.AddChild(_text);

		_buttonUnlock = new ButtonExtra(GameOverExtraButtons.Unlock);
		_buttonUnlock.data = "Unlock";
		mainSpacer.AddChild(_buttonUnlock);

		// Positions must be computed first, because the frame below is sized from the spacer's
		// width and height.
		mainSpacer.UpdatePositions();
			
		_dialog = new FSliceSprite("Dialog", mainSpacer.width, mainSpacer.height, 10f, 10f, 10f, 10f);
		AddChild(_dialog);
		// The frame is drawn behind the content.
		_dialog.MoveToBack();
			
		FitToScreen(mainSpacer.height);
			
		_buttonClose = new FButtonScale("Button_Close", 10);
		_buttonClose.SetColors(Defines.HEADER_TEXT_COLOR, Defines.TEXT_HIGHSCORE_HIGHLIGHT_COLOR);
		// The tap area reaches 3 units past the sprite's edge.
		_buttonClose.hitRect = _buttonClose.hitRect.CloneWithExpansion(3);
		_buttonClose.data = "Close";
		// Places the button in the top-right corner, inset by three quarters of its own size.
		_buttonClose.x = _dialog.width * 0.5f - _buttonClose.sprite.width * 0.75f;
		_buttonClose.y = _dialog.height * 0.5f - _buttonClose.sprite.height * 0.75f;
		// Added as a static child so the vertical layout does not move it.
		mainSpacer.AddStaticChild(_buttonClose);
		

		FitToScreen(mainSpacer.height);

        ListenForUpdate(Update);
	}
		
	public override void HandleAddedToStage() {
		_buttonClose.SignalRelease += HandleButtonRelease;
		_buttonUnlock.SignalRelease += HandleButtonRelease;
		base.HandleAddedToStage();
	}
	
	public override void HandleRemovedFromStage() {
		_buttonClose.SignalRelease -= HandleButtonRelease;
		_buttonUnlock.SignalRelease -= HandleButtonRelease;
		base.HandleRemovedFromStage();
	}
		
	private void HandleButtonRelease(FButton button) {
		// The close button's handler is detached on the first press, so it cannot fire again while
		// the dialog hides.
		Hide(DialogAnimations.GrowShrinkAlpha);
		_lastPressedButtonData = button.data;
			
		if(_buttonClose != null) {
			_buttonClose.SignalRelease -= HandleButtonRelease;
		}
	}

	public void Update() {
		_buttonUnlock.Update(SwingGameMain.time);
	}
}
