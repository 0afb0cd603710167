// Stand-in extra for the host (not part of Futile): what the screen shows, in place of the missing
// renderer. It walks Futile.stage and then the added stages in order and lists every visible node
// (isVisible down the tree, the product of the alphas above zero and no scale of 0) with its
// depth, kind (class name), centre on the screen in points (sprites: their rect's centre, labels:
// their text rect's, containers: their origin) and its element name (sprites) or text (labels).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class FScreenReport
{
	public class Entry
	{
		public int depth;
		public FNode node;
		public string kind;
		public float x;
		public float y;
		/// <summary>
		/// The element name of a sprite, the text of a label, the name of a stage; otherwise null.
		/// </summary>
		public string name;

		public override string ToString()
		{
			string line = new string(' ', depth * 2) + kind + " (" + Format(x) + ", " + Format(y) + ")";

			if (name != null)
			{
				if (node is FLabel)
				{
					line += " \"" + name.Replace("\n", "\\n") + "\"";
				}
				else
				{
					line += " " + name;
				}
			}

			return line;
		}

		private static string Format(float value)
		{
			int rounded = Mathf.RoundToInt(value);
			return rounded.ToString(CultureInfo.InvariantCulture);
		}
	}

	public static List<Entry> Collect()
	{
		List<Entry> entries = new List<Entry>();

		if (Futile.stage == null)
		{
			return entries;
		}

		List<FStage> stages = Futile.stages;

		for (int i = 0; i < stages.Count; i++)
		{
			CollectNode(stages[i], 0, 1.0f, entries);
		}

		return entries;
	}

	private static void CollectNode(FNode node, int depth, float parentAlpha, List<Entry> entries)
	{
		float alpha = parentAlpha * node.alpha;

		if (!node.isVisible || alpha <= 0 || node.scaleX == 0 || node.scaleY == 0)
		{
			return;
		}

		Entry entry = new Entry();
		entry.depth = depth;
		entry.node = node;
		entry.kind = node.GetType().Name;

		Vector2 localCentre = Vector2.zero;

		if (node is FSprite)
		{
			FSprite sprite = (FSprite)node;
			localCentre = sprite.localRect.center;
			entry.name = sprite.element != null ? sprite.element.name : null;
		}
		else if (node is FLabel)
		{
			FLabel label = (FLabel)node;
			localCentre = label.textRect.center;
			entry.name = label.text;
		}
		else if (node is FStage)
		{
			entry.name = ((FStage)node).name;
		}

		Vector2 centre = node.LocalToGlobal(localCentre);
		entry.x = centre.x;
		entry.y = centre.y;
		entries.Add(entry);

		FContainer container = node as FContainer;

		if (container != null)
		{
			for (int i = 0; i < container.GetChildCount(); i++)
			{
				CollectNode(container.GetChildAt(i), depth + 1, alpha, entries);
			}
		}
	}

	/// <summary>
	/// One node a line, indented two spaces a level, e.g. `  FLabel (0, 120) "BEST SCORE: 12"`.
	/// </summary>
	public static void Print(TextWriter writer)
	{
		List<Entry> entries = Collect();

		for (int i = 0; i < entries.Count; i++)
		{
			writer.WriteLine(entries[i].ToString());
		}

		writer.Flush();
	}
}
