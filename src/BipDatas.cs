/*
 * Scriptable asset holding named BipMotion records. AddMotion replaces a motion with the same
 * name, and GetMotion does a linear name search that returns null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class BipDatas : EasyScriptableObject<BipDatas>
{
    private static BipDatas _instance;

	public static readonly string ASSET_PATH = "Prefab/Tool/BipDatas";

	public BipManager.BipMotion[] bipMotions;

	public void AddMotion(BipManager.BipMotion motion)
	{
		// Only the first same-named entry is removed, and the new motion is appended, so a
		// replaced motion moves to the end of the array.
		List<BipManager.BipMotion> motions = new List<BipManager.BipMotion>(bipMotions);
		for (int i = 0, iMax = bipMotions.Length; i < iMax; i++)
		{
			if (motion.name == bipMotions[i].name)
			{
				motions.RemoveAt(i);
				break;
			}
		}
		motions.Add(motion);
		bipMotions = motions.ToArray();
	}

	public BipManager.BipMotion GetMotion(string name)
	{
		for (int i = 0, iMax = bipMotions.Length; i < iMax; i++)
		{
			if (name == bipMotions[i].name)
				return bipMotions[i];
		}
		return null;
	}
}
