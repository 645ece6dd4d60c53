/*
 * Serializable set of per-level tuning values, editable in the Unity Inspector: block count
 * bounds, monster density, and the p-prefixed, coin and energy values.
 */
using UnityEngine;


namespace GameFramework
{
    [System.Serializable]
    public class LevelBalance
    {
		/// <summary>
		/// Hidden from the Inspector but still serialized, so it is set from code or saved data
		/// rather than by hand.
		/// </summary>
		[HideInInspector]
		public float Hardness= 0f;



		public int sBlocksMin;
		public int sBlocksMax;
		public int wBlocksMin;
		public int wBlocksMax;

		[Range(0f, 1f), Tooltip ("0.1(10%) every 10 lines is monster; 0.5 - every 5 line; 1 - every line is monster")]
		public float MonsterDensity = 0f;

		public float pCannon = 0f;
		public float pBigCannon = 0f;
		public float pMovingMonster = 0f;
		public float pRectMonster = 0f;
		public float pSpikyMonster = 0f;
		public float pSpikyBigMonster = 0f;

		public float coin1linesProb = 0f;
		public float energyProb = 0f;
    }
}
