/*
 * Draws text as two labels built from the same font, text and params: a white front label at the
 * origin, and a black copy at half alpha offset one unit right and one unit down. Both are added
 * as static children, with the shadow added first. The spacer's width and height come from the
 * front label's text rect. That rect is read at construction and again on every text change.
 */
using UnityEngine;

/// <summary>
/// Label with shadow
/// </summary>
public class FLabelShadow : FSpacer {

	private FLabel _shadow;
	private FLabel _label;

	public FLabelShadow(string fontName, string text) : this(fontName, text, new FTextParams()) {}

	public FLabelShadow(string fontName, string text, FTextParams textParams) : base(FSpacerType.Horizontal, false) {
		_autoUpdate = false;

		_shadow = new FLabel(fontName, text, textParams);
		_shadow.color = Color.black;
		_shadow.alpha = 0.5f;
		AddStaticChild(_shadow);

		_label = new FLabel(fontName, text, textParams);
		_label.color = Color.white;
		AddStaticChild(_label);

		_label.x = 0;
		_label.y = 0;
		// Offsets are relative to the front label at (0,0), so shadowOffsetX and shadowOffsetY
		// move only the shadow.
		_shadow.x = 1;
		_shadow.y = -1;

		UpdatePositions();

		//set the size manualy
		width = _label.textRect.width;
		height = _label.textRect.height;
	}

	public string text {
		get {
			return _label.text;
		}
		set {
			_label.text = value;
			_shadow.text = value;
			width = _label.textRect.width;
			height = _label.textRect.height;
		}
	}

	public float shadowOffsetX {
		get {
			return _shadow.x;
		}
		set {
			_shadow.x = value;
		}
	}

	public float shadowOffsetY {
		get {
			return _shadow.y;
		}
		set {
			_shadow.y = value;
		}
	}

	/// <summary>
	/// Same effect as textColor; neither property changes shadowColor.
	/// </summary>
	public Color color {
		get {
			return _label.color;
		}
		set {
			_label.color = value;
		}
	}

	public Color shadowColor {
		get {
			return _shadow.color;
		}
		set {
			_shadow.color = value;
		}
	}

	public Color textColor {
		get {
			return _label.color;
		}
		set {
			_label.color = value;
		}
	}

	public float shadowAlpha {
		get {
			return _shadow.alpha;
		}
		set {
			_shadow.alpha = value;
		}
	}

	public float textAlpha {
		get {
			return _label.alpha;
		}
		set {
			_label.alpha = value;
		}
	}

	public new float anchorX {
		get {
			return _label.anchorX;
		}
		set {
			// Both labels get the anchor so the shadow keeps its offset from the label.
			_label.anchorX = value;
			_shadow.anchorX = value;
		}
	}

	public new float anchorY {
		get {
			return _label.anchorY;
		}
		set {
			_label.anchorY = value;
			_shadow.anchorY = value;
		}
	}

	public new Rect textRect {
		get {
			return _label.textRect;
		}
	}
}
