/*
 * Static settings shared across the game: colors built from packed 0xRRGGBB integers through
 * NMMath.GetColorFromHex, screen size and scale, spacing, shadow and dialog values, audio levels
 * and diamond amounts. The const members are fixed at compile time. The static fields are ordinary
 * mutable values, set once when the type's statics initialize.
 */
using UnityEngine;

public class Defines
{
	/// <summary>
	/// All three circle colors start from the same value, so they only differ if one is reassigned
	/// at runtime.
	/// </summary>
	public static Color COLOR_CIRCLE = NMMath.GetColorFromHex(0xFFFFFF);
	public static Color COLOR_CIRCLE_NEXT = NMMath.GetColorFromHex(0xFFFFFF);
	public static Color COLOR_CIRCLE_INACTIVE = NMMath.GetColorFromHex(0xFFFFFF);

	public const float GAME_ID = 16f;
	public const int VERSION = 11;
	public const int DELETE_BEFORE_VERSION = 11; // version that will reset highscore data

	/// <summary>
	/// GAME_SCALE_INV is a separate field, not computed from GAME_SCALE, so code that changes one
	/// must set the other to its reciprocal, for example 0.5 and 2.
	/// </summary>
	public static float GAME_SCALE = 1f; //1.0 is original, 0.5 for half size, 2.0 for double
	public static float GAME_SCALE_INV = 1f; //1.0 is original, 2.0 for half size, 0.5 for double
	/// <summary>
	/// These four copy Futile.screen once, when Defines' static fields initialize, and do not
	/// follow later changes to the screen size.
	/// </summary>
	public static float GAME_WIDTH = Futile.screen.width;
	public static float GAME_HEIGHT = Futile.screen.height;
	public static float GAME_HALF_WIDTH = Futile.screen.halfWidth;
	public static float GAME_HALF_HEIGHT = Futile.screen.halfHeight;
	public static float GUI_SPACING = 5f;


	public static float SHADOW_OFFSET = 5f;
	public static float SHADOW_ALPHA = 0.3f;

	public static int DIALOG_DEFAULT_WIDTH = 160;
	public static Color DIALOG_DARKEN_COLOR = NMMath.GetColorFromHex(0x05292D);

	public static Color TEXT_HIGHSCORE_COLOR 				= NMMath.GetColorFromHex(0x323232);
	public static Color TEXT_HIGHSCORE_HIGHLIGHT_COLOR		= NMMath.GetColorFromHex(0xFE7D45);
	public static Color TEXT_GAME_OVER_COLOR 				= NMMath.GetColorFromHex(0xFFFFFF);
	public static Color TEXT_GAME_OVER_HIGHLIGHT_COLOR		= NMMath.GetColorFromHex(0xE4464C);
	public static Color TEXT_COLOR = NMMath.GetColorFromHex(0x39747B);
	public static Color BUTTON_TEXT_COLOR = NMMath.GetColorFromHex(0xFFFFFF);
	public static Color HEADER_TEXT_COLOR = NMMath.GetColorFromHex(0xD92E3B);
	public static Color CREDIT_TEXT_COLOR = NMMath.GetColorFromHex(0xD92E3B);
	public static Color URL_TEXT_COLOR = NMMath.GetColorFromHex(0x62B0B9);

	public const float SOUND_VOLUME = 1.0f;
	public const float MUSIC_VOLUME = 1.0f;

	public const int DIAMONDS_PER_VIDEO = 20;
	public const int DIAMONDS_PER_CHARACTER = 100;
}
