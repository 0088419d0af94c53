/*
 * Binds the built-in materials, sprite sets, text tables and palette stored under Content/Builtin
 * to static properties, and maps game enums and item ids to sprites and localized strings. Ready
 * finds the Builtin object beneath the Control singleton and must run before any property or
 * Utility call, since every property starts null. Utility turns each enum case into a fixed sprite
 * key and returns null for cases it does not list. Text lookups return an empty string when the id
 * is missing or is not a LabelResource.
 */
using UnityEngine;

public static class ContentService
{
	public static Material sprite { get; private set; }
	public static Material effect { get; private set; }
	public static AssetResource texts { get; private set; }
	public static SpriteResource drops { get; private set; }
	public static SpriteResource bomb { get; private set; }
	public static AssetResource stage1 { get; private set; }
	public static AssetResource stage2 { get; private set; }
	public static AssetResource stage3 { get; private set; }
	public static SpriteResource tools { get; private set; }
	public static PaletteResource lost { get; private set; }
	public static SpriteResource itemicon { get; private set; }
	public static SpriteResource princess { get; private set; }
	public static GlossaryResource improper { get; private set; }
	/// <summary>
	/// Each asset is fetched by key from the Builtin object's raw lookup;
	/// AssetBundleService.Utility also reads princess from here for its fallback sprites.
	/// </summary>
	public static void Ready()
	{
		var ins = SingletonBehaviour<Control>.instance;
		var builtin = HierarchyService.FindObject(
			ins.gameObject, "Content/Builtin");
		sprite = builtin.raw<Material>("sprite");
		effect = builtin.raw<Material>("effect");
		texts = builtin.raw<AssetResource>("texts");
		drops = builtin.raw<SpriteResource>("drops");
		bomb = builtin.raw<SpriteResource>("bomb");
		stage1 = builtin.raw<AssetResource>("stage1");
		stage2 = builtin.raw<AssetResource>("stage2");
		stage3 = builtin.raw<AssetResource>("stage3");
		tools = builtin.raw<SpriteResource>("tools");
		lost = builtin.raw<PaletteResource>("lost");
		itemicon = builtin.raw<SpriteResource>("itemicon");
		princess = builtin.raw<SpriteResource>("princess");
		improper = builtin.raw<GlossaryResource>("improper");
	}
	public static class Utility
	{
		public static Sprite DropsImage(PriDrop drop)
		{
			switch (drop) {
			default: break;
			case PriDrop.Red:	 return drops["red"];
			case PriDrop.Blue:	 return drops["blue"];
			case PriDrop.Green:	return drops["green"];
			case PriDrop.Yellow:   return drops["yellow"];
			case PriDrop.Purple:   return drops["purple"];
			case PriDrop.Pink:	 return drops["pink"];
			case PriDrop.Orange:   return drops["orange"];
			case PriDrop.Cyan:	 return drops["cyan"];
			case PriDrop.White:	return drops["white"];
			// Coin drops use the item1 sprite rather than a key matching the case name.
			case PriDrop.Coin:	 return drops["item1"];
			}
			return null;
		}
		public static Sprite DropsImage(PriItemSozai sozai)
		{
			switch (sozai) {
			default: break;
			case PriItemSozai.LongGuide:
				return drops["pri_longguide_sozai"];
			case PriItemSozai.PlusStock:
				return drops["pri_plusstock_sozai"];
			case PriItemSozai.SlowDown:
				return drops["pri_slowdown_sozai"];
			}
			return null;
		}
		public static Sprite DropsImage(PriItem item)
		{
			switch (item) {
			default: break;
			case PriItem.LongGuide:
				return drops["pri_longguide"];
			case PriItem.PlusStock:
				return drops["pri_plusstock"];
			case PriItem.SlowDown:
				return drops["pri_slowdown"];
			}
			return null;
		}
		public static Sprite DropsImage(MaidType item)
		{
			switch (item) {
			default: break;
			case MaidType.Red:
				return drops["maid_red"];
			case MaidType.Blue:
				return drops["maid_blue"];
			case MaidType.Green:
				return drops["maid_green"];
			case MaidType.Yellow:
				return drops["maid_yellow"];
			}
			return null;
		}
		public static Sprite ItemImage(int id)
		{
			return itemicon.find(id.ToString());
		}
		/// <summary>
		/// Builds the key from the id, so id 7 looks up ITEM7S.
		/// </summary>
		public static string ItemName(int id)
		{
			var text = texts.find("ITEM" + id + "S") as LabelResource;
			return text != null ? text.GetText() : string.Empty;
		}
		/// <summary>
		/// Converts the item to its server id first, then uses the same ITEM key as the integer
		/// overload.
		/// </summary>
		public static string ItemName(PriItem item)
		{
			return ItemName(ServerTypes.FromPriItem(item));
		}
		public static string Text(string id)
		{
			var text = texts.find(id) as LabelResource;
			return text != null ? text.GetText() : string.Empty;
		}
		/// <summary>
		/// Same lookup as Text(id), with the args handed to GetText of the label that was found.
		/// </summary>
		public static string Text(string id, params object[] args)
		{
			var text = texts.find(id) as LabelResource;
			return text != null ? text.GetText(args) : string.Empty;
		}
	}
}
