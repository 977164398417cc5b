// Not Unity API: what the game's scenes and prefabs hold that the scripts read and the engine
// stand-in can't know, as the editor would have set it. Applied when a placeholder is made for a
// hierarchy path (Find) or a prefab for a resource path (Resources.Load); a path ending in '*' is
// a family, and the first entry that matches counts.
using System;

namespace UnityEngine
{
	static class Held
	{
		// A grid cell: MapManager.GetGridSize cuts the screen's width (7.2) into columns of half the
		// hero's width (1): 14 of them, the columns the rainbow data is laid on.
		const float Cell = 7.2f / 14;

		// Blank art's sizes (width, height) in world units, as the prefabs' sprites and colliders
		// hold them; other art is one unit square. Where each comes from:
		// - the hero: its width makes the grid (above).
		// - the start blocks: MapTerrain.OnGenerateNormal stands the two at x = +-3.59, where each
		//   reaches the middle from the screen's edge (14 cells), with their bottom 1.4 below the
		//   section's (10 high, its bottom at the screen's, -6.4); the hit test finds a block by
		//   its centre in the section (MapTerrain.Regenerate's spatial sets), so they are more
		//   than 2.8 high (6 cells, 3.09), their top above the line that Jellyking's scroll check
		//   drops the hero under.
		// - the blocks: a cell high, as MapTerrain lays a block's rect before its art is known, and
		//   a whole number of cells wide (InsertEnemy and InsertItem count them): the hero's two
		//   and one more, so that a ghost patrols a cell each way (DecideMovableObjectRange: half
		//   the block's width less half its own).
		// - enemies and items: a cell, as InsertEnemy and InsertItem put each on a cell of its own
		//   and rest it on the block by its height; the hit tests read them.
		static readonly (string path, float width, float height)[] ArtSizes =
		{
			("Root/Jellyking", 1f, 1f),
			("Map/Block_start", 14 * Cell, 6 * Cell),
			("Map/Block_*", 3 * Cell, Cell),
			("Enemy/*", Cell, Cell),
			("Item/*", Cell, Cell),
		};

		// Objects the scene holds hidden until the UI shows them (MainScene's tutorial).
		static readonly string[] Hidden = { "Root/Tutorial", "UI Root/DialogTutorial" };

		internal static void Apply(GameObject go, string path)
		{
			foreach (var art in ArtSizes)
				if (art.path.EndsWith("*") ? path.StartsWith(art.path.TrimEnd('*')) : path == art.path)
				{
					go.artSize = new Vector2(art.width, art.height);
					break;
				}
			if (Array.IndexOf(Hidden, path) >= 0)
				go.activeSelf = false;
		}
	}
}
