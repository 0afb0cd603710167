/*
 * Builds a general confirm dialog from the caller's header, body text and two button labels; a
 * null or empty label leaves that button out. The button handlers are attached in Opened and
 * detached on the first press. That press hides the dialog and stores "Yes" or "No" in
 * _lastPressedButtonData for the caller to read.
 */
using System;
using UnityEngine;

public class DialogYesNo : Dialog {
    private FSliceSprite _dialog;
    private FLabel _header;
    private FLabelWrap _text;
    private FButton _buttonNo;
    private FButton _buttonYes;

    public DialogYesNo(string header, string text, string yes, string no) : base("DialogYesNo") {
        _darkenBackground = true;
        _darkenColor = Defines.DIALOG_DARKEN_COLOR;
            
        FSpacer mainSpacer = new FSpacer(FSpacerType.Vertical, false);
        mainSpacer.spacing = Defines.GUI_SPACING;
        mainSpacer.marginTop = Defines.GUI_SPACING * 3;
        mainSpacer.marginBottom = Defines.GUI_SPACING * 3;
        mainSpacer.marginLeft = Defines.GUI_SPACING * 4;
        mainSpacer.marginRight = Defines.GUI_SPACING * 4;
        AddChild(mainSpacer);
            
        _header = Effects.CreateHeader(header);
        mainSpacer.AddChild(_header);
        
        _text = new FLabelWrap("Font", text, Futile.screen.width - Defines.GUI_SPACING * 8);
        _text.color = Defines.TEXT_COLOR;
        mainSpacer.AddChild(_text);
        
        FSpacer buttonSpacer = new FSpacer(FSpacerType.Horizontal, false);
        buttonSpacer.spacing = Defines.GUI_SPACING;
        buttonSpacer.marginTop = Defines.GUI_SPACING;
        buttonSpacer.marginBottom = Defines.GUI_SPACING;
        mainSpacer.AddChild(buttonSpacer);

        // A null or empty label creates no button, so _buttonNo stays null and later code checks
        // for that.
        if(no != null && !no.Equals(string.Empty)) {
            _buttonNo = Effects.CreateBigButton("Button_Red", no, null);
            _buttonNo.data = "No";
            buttonSpacer.AddChild(_buttonNo);
        }

        if(yes != null && !yes.Equals(string.Empty)) {
            _buttonYes = Effects.CreateBigButton("Button_Red", yes, null);
            _buttonYes.data = "Yes";
            buttonSpacer.AddChild(_buttonYes);
        }

        // The inner row is laid out first so the outer spacer measures its final size.
        buttonSpacer.UpdatePositions();
        mainSpacer.UpdatePositions();

        // The frame is sized to the laid-out content and placed behind it.
        _dialog = new FSliceSprite("Dialog", mainSpacer.width, mainSpacer.height, 10f, 10f, 10f, 10f);
        AddChild(_dialog);
        _dialog.MoveToBack();

        FitToScreen(mainSpacer.height);
    }
        
    private void HandleButtonRelease(FButton button) {
        Hide(DialogAnimations.GrowShrinkAlpha);
        _lastPressedButtonData = button.data;
    
        // Both handlers are detached after the first press, so a second tap during the hide
        // animation does nothing.
        if(_buttonYes != null) {
            _buttonYes.SignalRelease -= HandleButtonRelease;
        }

        if(_buttonNo != null) {
            _buttonNo.SignalRelease -= HandleButtonRelease;
        }
    }

    /// <summary>
    /// Handlers are attached only when the dialog opens, and only for buttons that exist.
    /// </summary>
    public override void Opened() {
        if(_buttonYes != null) {
            _buttonYes.SignalRelease += HandleButtonRelease;
        }

        if(_buttonNo != null) {
            _buttonNo.SignalRelease += HandleButtonRelease;
        }
        base.Opened();
    }
}
