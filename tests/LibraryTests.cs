/*
 * Tests for the shared UI and utility code: spacers, shadowed and wrapping labels, tiled and
 * partial sprites, math and easing helpers, random generators, geometry, a state machine, an HTML
 * tag scanner and string encoding with checks. Display tests boot a GameHarness, place nodes on
 * the GUI stage at (100, 50) through Show and advance a frame before reading results, so expected
 * screen coordinates include that offset. Every float comparison goes through Near, with a default
 * tolerance of 0.001. The pure helper tests run without booting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LibraryTests
{
	/// <summary>
	/// Boots the game for the atlas and the fonts.
	/// </summary>
	private static GameHarness Boot()
	{
		GameHarness game = new GameHarness();
		game.Start();
		return game;
	}

	/// <summary>
	/// Puts the node on the GUI stage at (100, 50) and runs a frame.
	/// </summary>
	private static void Show(GameHarness game, FNode node)
	{
		node.x = 100;
		node.y = 50;
		SwingGameMain.stageGui.AddChild(node);
		game.Frames(1);
	}

	private static FSprite Sprite(float width, float height)
	{
		FSprite sprite = new FSprite("Blank");
		sprite.width = width;
		sprite.height = height;
		return sprite;
	}

	/// <summary>
	/// Fails with both values in the message when they differ by more than the tolerance. UV checks
	/// pass a tighter tolerance, and ease and angle checks pass a looser one.
	/// </summary>
	private static void Near(float expected, float actual, float tolerance = 0.001f)
	{
		Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + ", was " + actual);
	}

	private static void Near(Rect rect, float x, float y, float width, float height)
	{
		Near(x, rect.x);
		Near(y, rect.y);
		Near(width, rect.width);
		Near(height, rect.height);
	}

	[Fact]
	public void SpacerLaysOutRowsLeftToRightAndColumnsTopToBottomSkippingStaticChildren()
	{
		using (GameHarness game = Boot())
		{
			FSpacer row = new FSpacer(FSpacerType.Horizontal);
			row.autoUpdate = true;
			Show(game, row);
			FSprite first = Sprite(40, 16);
			FLabel second = new FLabel("Font", "ab");
			FSprite fixedOne = Sprite(16, 16);
			fixedOne.x = 500;
			row.AddChild(first);
			row.AddChild(second);
			row.AddStaticChild(fixedOne);
			row.spacing = 10;
			row.marginLeft = row.marginRight = 5;
			row.marginTop = 3;
			row.marginBottom = 2;
			// The row has autoUpdate set, so this one frame lays out everything changed above,
			// while the static child keeps its own x of 500.
			game.Frames(1);
			// 40 + 32 wide, one gap of 10, margins of 5: 92 wide, centred.
			Near(-21, first.x);
			Near(25, second.x);
			Near(500, fixedOne.x);
			// The label's height of 32 sets the row height, and the bounds run from -16 - 2
			// (bottom margin) up to 16 + 3 (top margin), giving y -18 and height 37.
			Near(row.bounds, -46, -18, 92, 37);

			FSpacer column = new FSpacer(FSpacerType.Vertical);
			FSprite top = Sprite(16, 40);
			FSprite bottom = Sprite(30, 20);
			column.AddStaticChild(fixedOne);
			column.AddChild(top);
			column.AddChild(bottom);
			column.spacing = 10;
			column.marginTop = column.marginBottom = 5;
			// The column is never added to the stage, so its layout comes from calling
			// UpdatePositions directly. Its height is 5 + 40 + 10 + 20 + 5 = 80, centred on 0: top
			// is centred at 40 - 5 - 20 = 15 and bottom at 15 - 20 - 10 - 10 = -25. The width is
			// that of the widest child, 30.
			column.UpdatePositions();
			Near(15, top.y);
			Near(-25, bottom.y);
			Near(0, top.x);
			Near(column.bounds, -15, -40, 30, 80);
		}
	}

	[Fact]
	public void LabelShadowSitsOffsetBehindTheTextAndFollowsIt()
	{
		using (GameHarness game = Boot())
		{
			FLabelShadow label = new FLabelShadow("Font", "Hello");
			Show(game, label);
			// Glyphs are 16 wide, so five letters give 80.
			Near(80, label.width);
			label.text = "Hi there";
			label.anchorX = 0;
			// With anchorX at 0 the left edge sits at x 100, so the 128-wide text is centred at
			// 164. Two drawn copies carry the text, and the first one listed sits one point right
			// of and one point below the second, which is at (164, 50).
			List<FScreenReport.Entry> shown = game.Screen().Where(e => e.name == "Hi there").ToList();
			Assert.Equal(2, shown.Count);
			Near(165, shown[0].x);
			Near(49, shown[0].y);
			Near(164, shown[1].x);
			Near(50, shown[1].y);
			Near(128, label.width);
			Near(32, label.height);
		}
	}

	[Fact]
	public void LabelWrapBreaksLinesPastTheMaximumWidthAndKeepsHardBreaks()
	{
		using (GameHarness game = Boot())
		{
			// Glyphs are 16 wide: "aaa bbb" is 112.
			FLabelWrap label = new FLabelWrap("Font", "aaa bbb ccc", 120);
			Assert.Equal("aaa bbb\nccc", label.text);
			Near(64, label.textRect.height);
			label.text = "aa\nbb cc dd";
			// The hard break stays. "bb cc" is 80 wide but "bb cc dd" is 128, so dd moves down.
			Assert.Equal("aa\nbb cc\ndd", label.text);
			label.maxLineWidth = 48;
			// At 48 only a single two-letter word (32) fits on a line, so every word gets its own
			// line.
			Assert.Equal("aa\nbb\ncc\ndd", label.text);
			label.maxLineWidth = 200;
			// Widening restores "bb cc dd" on one line, so each re-wrap works from the text as it
			// was set, not from the wrapped result.
			Assert.Equal("aa\nbb cc dd", label.text);
			// A first word that fits alone starts its line, with no empty line before it.
			Assert.Equal("ab\ncd", new FLabelWrap("Font", "ab cd", 40).text);
		}
	}

	[Fact]
	public void FilledSpriteTilesCoverItsSizeWithTheLastRowAndColumnCut()
	{
		using (GameHarness game = Boot())
		{
			// 16-point tiles over 40 x 20: 3 by 2 tiles, the last column 8 wide, the last row 4 high.
			FilledSprite filled = new FilledSprite("Blank", 40, 20);
			Show(game, filled);
			Vector3[] vertices = filled.renderLayer.vertices;
			// 40 / 16 and 20 / 16 round up to 3 columns and 2 rows, which makes six tiles of four
			// vertices each.
			Assert.Equal(24, vertices.Length);
			// Centred on (100, 50), the 40 x 20 area spans x 80 to 120 and y 40 to 60.
			Near(80, vertices.Min(v => v.x));
			Near(120, vertices.Max(v => v.x));
			Near(40, vertices.Min(v => v.y));
			Near(60, vertices.Max(v => v.y));
			// The middle tile of the top row (index 4): full width, cut height.
			Near(96, vertices[16].x);
			Near(112, vertices[17].x);
			// Tiles fill the bottom row first, so index 4 is in the top row. That row is the cut
			// one, running from y 60 down to 56 (20 - 16 = 4 high).
			Near(60, vertices[16].y);
			Near(56, vertices[19].y);
			// Vertex 20 starts the last tile, which covers the 8 points from 112 to 120.
			Near(112, vertices[20].x);

			FAtlasElement tile = Futile.atlasManager.GetElementWithName("Blank");
			Vector2 last = filled.renderLayer.uvs[21];
			// uvs[21] is the last tile's second vertex. Its U reaches half the element width (8 of
			// 16) and its V a quarter of the height (4 of 16) above the bottom.
			Near(tile.uvBottomLeft.x + (tile.uvTopRight.x - tile.uvTopLeft.x) * 0.5f, last.x, 0.00001f);
			Near(tile.uvBottomLeft.y + (tile.uvTopLeft.y - tile.uvBottomLeft.y) * 0.25f, last.y, 0.00001f);
			Assert.Equal(tile.uvTopRight, filled.renderLayer.uvs[1]);
		}
	}

	[Fact]
	public void SubSpriteShowsOnlyItsPartOfTheElement()
	{
		using (GameHarness game = Boot())
		{
			FAtlasElement logo = Futile.atlasManager.GetElementWithName("Logo");
			FSubSprite right = new FSubSprite("Logo", new Rect(0.5f, 0, 0.5f, 1));
			// The rect gives x, y, width and height as fractions of the element, so the right half
			// of the 420 x 180 logo is 210 x 180.
			Near(210, right.width);
			Near(180, right.height);
			Near(logo.uvRect.x + logo.uvRect.width * 0.5f, right.element.uvBottomLeft.x, 0.00001f);
			Near(logo.uvTopRight.x, right.element.uvTopRight.x, 0.00001f);
			Near(logo.uvTopRight.y, right.element.uvTopRight.y, 0.00001f);
			Near(right.element.sourceRect, 0, 0, 210, 180);
			Near(right.textureRect, -105, -90, 210, 180);

			FSubSprite upper = new FSubSprite("Logo", new Rect(0, 0.5f, 1, 0.5f));
			Near(90, upper.height);
			Near(upper.element.sourceRect, 0, 0, 420, 90);
			// A y of 0.5 moves the bottom UV halfway up the element, which leaves 90 of the 180
			// points.
			Near(logo.uvRect.y + logo.uvRect.height * 0.5f, upper.element.uvBottomLeft.y, 0.00001f);
		}
	}

	[Fact]
	public void MathClampsMergesWrapsAndParsesColours()
	{
		// A t outside 0 to 1 is clamped, so 2 gives the end and -1 the start. In-quad at 0.5 gives
		// 0.5² × 10 = 2.5.
		Near(10, NMMath.Lerp_clamp_ease(0, 10, 2, EaseMethods.easeMethodInQuad));
		Near(0, NMMath.Lerp_clamp_ease(0, 10, -1, EaseMethods.easeMethodOutQuad));
		Near(2.5f, NMMath.Lerp_clamp_ease(0, 10, 0.5f, EaseMethods.easeMethodInQuad));
		// These results fit a step from the first value toward the second of at most the third:
		// 0.9 reaches 1, but 1 only falls to 0.7.
		Near(1, NMMath.Merge(0.9f, 1, 0.3f));
		Near(0, NMMath.Merge(0.1f, 0, 0.3f));
		Near(0.7f, NMMath.Merge(1, 0, 0.3f));
		// Each byte of the hex value becomes a channel over 255 (0x80 is 128 and 0x40 is 64), and
		// alpha is 1.
		Color color = NMMath.GetColorFromHex(0xFF8040);
		Near(1, color.r);
		Near(128 / 255f, color.g);
		Near(64 / 255f, color.b);
		Near(1, color.a);
		// Results land in the range from 0 up to the size, even for values more than one size
		// below 0: -6 goes to 4.
		Assert.Equal(4, NMMath.Wrap(-1, 5));
		Assert.Equal(4, NMMath.Wrap(-6, 5));
		Assert.Equal(2, NMMath.Wrap(7, 5));
		Near(1.5f, NMMath.Wrap(-0.5f, 2f));
		Assert.Equal(1000, NMMath.Wrap(6000, 5000));
		Near(0.5f, NMMath.Wrap(360.5f, 360f));
	}

	[Fact]
	public void EveryEaseRunsFromStartToEnd()
	{
		foreach (EaseMethods method in Enum.GetValues(typeof(EaseMethods)))
		{
			// The fixed ease never moves from the start, so it is checked separately below and
			// returns 3 even at t 1.
			if (method != EaseMethods.easeMethodFixed)
			{
				// The exponential and elastic eases start within 2^-10 of 0.
				Near(0, NMMath.Lerp_ease(0, 1, 0, method), 0.002f);
				Near(1, NMMath.Lerp_ease(0, 1, 1, method), 0.002f);
			}
		}
		Near(3, NMMath.Lerp_ease(3, 7, 1, EaseMethods.easeMethodFixed));
		// Out-quad at 0.5 is 1 - 0.5² = 0.75.
		Near(0.75f, NMMath.Lerp_ease(0, 1, 0.5f, EaseMethods.easeMethodOutQuad));
	}

	[Fact]
	public void CircleCentreIsEquidistantAndZeroForCollinearPoints()
	{
		Assert.Equal(new Vector2(1, 1), NMMath.CalcCircleCenter(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 2)));
		// By symmetry x is 3. Equal distances to (1, 0) and (3, 5) give 4 + y² = (5 - y)², so y =
		// 2.1.
		Vector2 centre = NMMath.CalcCircleCenter(new Vector2(1, 0), new Vector2(5, 0), new Vector2(3, 5));
		Near(3, centre.x);
		Near(2.1f, centre.y);
		Assert.Equal(Vector2.zero, NMMath.CalcCircleCenter(new Vector2(1, 1), new Vector2(2, 2), new Vector2(4, 4)));
	}

	[Fact]
	public void RandomsStayInRangeAndSeedsRepeat()
	{
		NMSeededRandom seeded = new NMSeededRandom(7);
		NMSeededRandom again = new NMSeededRandom(7);
		HashSet<int> ints = new HashSet<int>();
		for (int i = 0; i < 500; i++)
		{
			// The int upper bound is exclusive, so 3 to 7 yields 3 to 6, and 500 draws must hit
			// all four values.
			int value = NMRandom.Range(3, 7);
			Assert.InRange(value, 3, 6);
			ints.Add(value);
			Assert.InRange(NMRandom.Int(5), 0, 4);
			Assert.InRange(NMRandom.Range(-2f, 2f), -2f, 2f);
			Assert.Contains(NMRandom.PlusMin(), new[] { -1f, 1f });
			Assert.InRange(seeded.Range(10, 12), 10, 11);
			Assert.InRange(seeded.Range(1f, 1.5f), 1f, 1.5f);
		}
		Assert.Equal(4, ints.Count);
		// again has not drawn anything yet, so recreating seeded puts both generators at the start
		// of the same sequence.
		seeded = new NMSeededRandom(7);
		for (int i = 0; i < 20; i++)
		{
			Assert.Equal(seeded.Int(), again.Int());
			Assert.Equal(seeded.Neg(), again.Neg());
			Assert.Equal(seeded.PlusMin(), again.PlusMin());
		}
	}

	[Fact]
	public void SegmentsCrossOnlyWithinTheirEnds()
	{
		Vector2 o = new Vector2(0, 0);
		Vector2 x1 = new Vector2(1, 0);
		Assert.True(VectorUtils.SegmentsIntersect(o, new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)));
		// Segments that share only an endpoint count as crossing.
		Assert.True(VectorUtils.SegmentsIntersect(o, x1, x1, new Vector2(1, 1)));
		// The lines meet at (2, 0), past the end of the first segment, and the result is false in
		// either argument order.
		Assert.False(VectorUtils.SegmentsIntersect(o, x1, new Vector2(2, -1), new Vector2(2, 1)));
		Assert.False(VectorUtils.SegmentsIntersect(new Vector2(2, -1), new Vector2(2, 1), o, x1));
		Assert.False(VectorUtils.SegmentsIntersect(o, x1, new Vector2(0, 1), new Vector2(1, 1)));
		// Collinear segments that are apart do not cross, while overlapping collinear ones do.
		Assert.False(VectorUtils.SegmentsIntersect(o, x1, new Vector2(2, 0), new Vector2(3, 0)));
		Assert.True(VectorUtils.SegmentsIntersect(o, new Vector2(2, 0), new Vector2(3, 0), x1));

		bool valid;
		// This takes whole lines: (3, 3) lies beyond the second segment's end at (3, 2).
		Assert.Equal(new Vector2(3, 3), VectorUtils.LinesIntersectPoint(o, new Vector2(1, 1), new Vector2(3, 0), new Vector2(3, 2), out valid));
		Assert.True(valid);
		VectorUtils.LinesIntersectPoint(o, x1, new Vector2(0, 1), new Vector2(1, 1), out valid);
		Assert.False(valid);

		// Angles are in degrees counterclockwise from +x and fall between 0 and 360, so downward
		// vectors give 270 and 315 rather than negative values.
		Near(0, VectorUtils.Angle(x1));
		Near(90, VectorUtils.Angle(new Vector2(0, 2)));
		Near(180, VectorUtils.Angle(new Vector2(-1, 0)));
		Near(270, VectorUtils.Angle(new Vector2(0, -1)), 0.01f);
		Near(315, VectorUtils.Angle(new Vector2(1, -1)), 0.01f);
	}

	[Fact]
	public void StateMachineRunsTheHandlerOfTheCurrentStateOnly()
	{
		// Sized for 3 states and 2 events. AddEventHandler takes the event first, then the state.
		StateMachine machine = new StateMachine(3, 2);
		int ran = -1;
		for (int state = 0; state < 3; state++)
		{
			for (int e = 0; e < 2; e++)
			{
				// code is a fresh local on each iteration, so each lambda records its own state
				// and event.
				int code = state * 10 + e;
				machine.AddEventHandler(e, state, () => ran = code);
			}
		}
		// Registering null replaces the handler, so that pair runs nothing and ran stays -1.
		machine.AddEventHandler(1, 1, null);
		for (int state = 0; state < 3; state++)
		{
			for (int e = 0; e < 2; e++)
			{
				ran = -1;
				machine.state = state;
				machine.HandleEvent(e);
				Assert.Equal(state == 1 && e == 1 ? -1 : state * 10 + e, ran);
			}
		}
		// The loop left the state at 2, and this call replaces event 0's earlier handler for state
		// 2.
		machine.AddEventHandler(0, 2, () => ran = 99);
		machine.HandleEvent(0);
		Assert.Equal(99, ran);
	}

	[Fact]
	public void HtmlParserFindsTagsWithAttributesAndSkipsComments()
	{
		HtmlParser parser = new HtmlParser("<p>a<B class=\"x y\" id=7 alt='q'>b</b><!-- <b id=c> --><br/></p>");
		HtmlTag tag;
		// Matching ignores case, and the tag keeps its name as written. Double-quoted, unquoted
		// and single-quoted values all parse.
		Assert.True(parser.ParseNext("b", false, out tag));
		Assert.Equal("B", tag.Name);
		Assert.Equal("x y", tag.Attributes["class"]);
		Assert.Equal("7", tag.Attributes["id"]);
		Assert.Equal("q", tag.Attributes["alt"]);
		// With false, the closing </b> is not returned and the b inside the comment is skipped, so
		// no b remains.
		Assert.False(parser.ParseNext("b", false, out tag));

		// Reset goes back to the start. "*" matches any name, and true also returns closing tags.
		parser.Reset();
		List<string> found = new List<string>();
		while (parser.ParseNext("*", true, out tag))
		{
			found.Add((tag.Closing ? "/" : "") + tag.Name + (tag.TrailingSlash ? "/" : ""));
		}
		Assert.Equal(new[] { "p", "B", "/b", "br/", "/p" }, found);
	}

	[Fact]
	public void ObfuscationRoundTripsAndChecksDifferPerText()
	{
		Assert.Equal("aGVsbG8=", "hello".Encode());
		// Decode reverses Encode, shown here on JSON text.
		Assert.Equal("{\"score\":12}", "{\"score\":12}".Encode().Decode());
		// The check is 64 lowercase hex characters. It is the same for the same text and differs
		// once a single letter changes.
		string check = "hello".CreateCheck();
		Assert.Matches("^[0-9a-f]{64}$", check);
		Assert.Equal(check, "hello".CreateCheck());
		Assert.NotEqual(check, "hellp".CreateCheck());
	}
}
