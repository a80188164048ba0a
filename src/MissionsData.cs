/*
 * Data record for one mission: tier and mode, the enemy, gun and rocket instances to spawn as ID
 * list strings, a time limit, currency and XP ranges, reward and loot settings, fuel cost and
 * scene setup.
 */
using UnityEngine;

public class MissionsData : BaseData {
	
	/// <summary>
	/// Stays false until spawnEnemyInAttackMode is assigned.
	/// </summary>
	private bool _spawnEnemyInAttackMode = false;
	public MissionsData() {}
	
	public int tier { get; set; }
	public string gameMode { get; set; }
	
	public string introID { get; set; }
	
	public string enemyInstanceIDlist { get; set; }
	public string gunInstanceIDList { get; set; }
	public string rocketInstanceIDList { get; set; }
	
	public int timeLimit { get; set; }

    public int maxSC { get; set; }
    public int minSC { get; set; }
	public int maxXP { get; set; }
	public int minXP { get; set; }

    public string rewardID {get; set;}

	public string lootTableID { get; set; }
	public int rewardAmount { get; set; }

	public int fuelCost { get; set; }

	public string startPhase { get; set; }
	public string environment { get; set; }
	public string timeOfDay { get; set; }
	public string sceneID { get; set; }

    public bool spawnEnemyInAttackMode
	{
		get
		{
			return _spawnEnemyInAttackMode;
		}
		set
		{
			_spawnEnemyInAttackMode = value;
		}
	}

}
