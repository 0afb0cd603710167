using UnityEngine;

/// <summary>
/// Base of the dialogs. Subclasses add their content as children, call Show after building and
/// Hide to close; DialogClosed is raised once the hide animation is done.
/// </summary>
public class Dialog : FContainer
{
	public delegate void DialogEventHandler(Dialog dialog);

	public event DialogEventHandler DialogClosed;

	private const float DARKEN_ALPHA = 0.75f;
	// The backdrop is bigger than the screen so a dialog moving during a frame never shows its edge.
	private const float BACKDROP_SIZE = 2.0f;

	public string dialogId;

	protected object _lastPressedButtonData;
	protected bool _darkenBackground = false;
	protected Color _darkenColor = Color.black;
	protected bool _darkenConsumesClicks = true;

	private Backdrop _backdrop;
	private float _fitScale = 1.0f;
	private DialogAnimations _showAnimation = DialogAnimations.GrowShrinkAlpha;
	private float _shownY;
	private bool _showing = false;
	private bool _hiding = false;
	private bool _hidePending = false;
	private DialogAnimations _pendingHideAnimation;
	private bool _closed = false;

	public Dialog(string dialogId)
	{
		this.dialogId = dialogId;
	}

	public object lastPressedButtonData
	{
		get { return _lastPressedButtonData; }
	}

	public virtual void Show(DialogAnimations animation)
	{
		_showAnimation = animation;
		_showing = true;

		if (_darkenBackground && _backdrop == null)
		{
			_backdrop = new Backdrop(this);
			_backdrop.color = _darkenColor;
			_backdrop.alpha = DARKEN_ALPHA;
			AddChildAtIndex(_backdrop, 0);
		}

		switch (animation)
		{
			case DialogAnimations.GrowShrinkAlpha:
				scale = 0.0f;
				alpha = 0.0f;
				Go.to(this, 0.2f, new TweenConfig().floatProp("alpha", 1.0f).setEaseType(EaseType.Linear));
				Go.to(this, 0.3f, new TweenConfig().floatProp("scale", _fitScale).setEaseType(EaseType.BackOut).onComplete(t => HandleShown()));
				break;

			case DialogAnimations.SlideUp:
				_shownY = y;
				y = _shownY - Futile.screen.height;
				if (_backdrop != null)
				{
					_backdrop.alpha = 0.0f;
					Go.to(_backdrop, 0.3f, new TweenConfig().floatProp("alpha", DARKEN_ALPHA).setEaseType(EaseType.Linear));
				}
				Go.to(this, 0.5f, new TweenConfig().floatProp("y", _shownY).setEaseType(EaseType.QuadOut).onComplete(t => HandleShown()));
				break;
		}

		FitBackdrop();
	}

	public virtual void Opened()
	{
	}

	public void Hide(DialogAnimations animation)
	{
		if (_hiding || _closed)
		{
			return;
		}

		// A dialog still animating in finishes that first, so the two animations never fight.
		if (_showing)
		{
			_hidePending = true;
			_pendingHideAnimation = animation;
			return;
		}

		_hiding = true;

		switch (animation)
		{
			case DialogAnimations.GrowShrinkAlpha:
				Go.to(this, 0.2f, new TweenConfig().setDelay(0.05f).floatProp("alpha", 0.0f).setEaseType(EaseType.Linear));
				Go.to(this, 0.25f, new TweenConfig().floatProp("scale", 0.0f).setEaseType(EaseType.BackIn).onComplete(t => HandleHidden()));
				break;

			case DialogAnimations.SlideUp:
				if (_backdrop != null)
				{
					Go.to(_backdrop, 0.3f, new TweenConfig().floatProp("alpha", 0.0f).setEaseType(EaseType.Linear));
				}
				Go.to(this, 0.4f, new TweenConfig().floatProp("y", y + Futile.screen.height).setEaseType(EaseType.QuadIn).onComplete(t => HandleHidden()));
				break;
		}
	}

	/// <summary>
	/// Scales the dialog down when its height does not fit on the screen with a margin.
	/// </summary>
	public void FitToScreen(float height)
	{
		float maxHeight = Futile.screen.height - Defines.GUI_SPACING * 8.0f;

		if (height > maxHeight)
		{
			_fitScale = maxHeight / height;
		}
		else
		{
			_fitScale = 1.0f;
		}

		scale = _fitScale;
	}

	private void HandleShown()
	{
		_showing = false;

		Opened();

		if (_hidePending)
		{
			_hidePending = false;
			Hide(_pendingHideAnimation);
		}
	}

	private void HandleHidden()
	{
		if (_closed)
		{
			return;
		}
		_closed = true;

		if (DialogClosed != null)
		{
			DialogClosed(this);
		}
	}

	private void HandleBackdropTapped()
	{
		_lastPressedButtonData = "Close";
		Hide(_showAnimation);
	}

	/// <summary>
	/// True where a touch falls on the dialog's panel (its slice-sprite background). A dialog
	/// without a panel fills the screen, so every point is on it.
	/// </summary>
	private bool IsOnPanel(Vector2 globalPosition)
	{
		bool hasPanel = false;

		for (int i = 0; i < _childNodes.Count; i++)
		{
			FSliceSprite panel = _childNodes[i] as FSliceSprite;

			if (panel != null && panel.isVisible)
			{
				hasPanel = true;

				if (panel.localRect.Contains(panel.GlobalToLocal(globalPosition)))
				{
					return true;
				}
			}
		}

		return !hasPanel;
	}

	/// <summary>
	/// Keeps the backdrop covering the whole screen whatever the dialog's position and scale.
	/// </summary>
	private void FitBackdrop()
	{
		if (_backdrop == null)
		{
			return;
		}

		// The screen's centre and top right corner in the dialog's space; a dialog scaled to nothing
		// has no such space.
		Vector2 centre = GlobalToLocal(Vector2.zero);
		Vector2 corner = GlobalToLocal(new Vector2(Futile.screen.halfWidth, Futile.screen.halfHeight));

		_backdrop.isVisible = !float.IsNaN(corner.x) && !float.IsInfinity(corner.x) && !float.IsNaN(corner.y) && !float.IsInfinity(corner.y);

		if (_backdrop.isVisible)
		{
			_backdrop.x = centre.x;
			_backdrop.y = centre.y;
			_backdrop.width = Mathf.Abs(corner.x - centre.x) * 2.0f * BACKDROP_SIZE;
			_backdrop.height = Mathf.Abs(corner.y - centre.y) * 2.0f * BACKDROP_SIZE;
		}
	}

	/// <summary>
	/// The darkened full-screen sprite behind the dialog's content. When the dialog consumes
	/// clicks, it catches every touch that nothing in front of it takes, and a tap beside the
	/// panel closes the dialog.
	/// </summary>
	private class Backdrop : FSprite, FSingleTouchableInterface
	{
		private Dialog _dialog;
		private bool _tapStartedBeside;

		public Backdrop(Dialog dialog) : base("Blank")
		{
			_dialog = dialog;

			ListenForUpdate(_dialog.FitBackdrop);

			if (_dialog._darkenConsumesClicks)
			{
				EnableSingleTouch();
			}
		}

		public override void HandleAddedToStage()
		{
			base.HandleAddedToStage();
			_dialog.FitBackdrop();
		}

		public bool HandleSingleTouchBegan(FTouch touch)
		{
			_tapStartedBeside = !_dialog.IsOnPanel(touch.position);
			return true;
		}

		public void HandleSingleTouchMoved(FTouch touch)
		{
		}

		public void HandleSingleTouchEnded(FTouch touch)
		{
			if (_tapStartedBeside && !_dialog.IsOnPanel(touch.position))
			{
				_dialog.HandleBackdropTapped();
			}
			_tapStartedBeside = false;
		}

		public void HandleSingleTouchCanceled(FTouch touch)
		{
			_tapStartedBeside = false;
		}
	}
}
