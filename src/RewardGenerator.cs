/*
 * Holds reward tables and the chest type to award, reached through a static instance set in Awake.
 */
using UnityEngine;

public class RewardGenerator : MonoBehaviour
{
	public static RewardGenerator instance;
	
    public enum rewardTypes
    {
        WOOD_CHEST,
        SILVER_CHEST,
        GOLD_CHEST,
        NONE
    }


    public RewardTable[] rewardTables;

    public rewardTypes rewardType = rewardTypes.WOOD_CHEST;

	void Awake()
	{
		instance = this;
	}
}
