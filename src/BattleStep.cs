/*
 * Tags a scene object with a create, move or destroy step.
 */
using UnityEngine;

public class BattleStep : MonoBehaviour
{
	public enum types
	{
		CREATE,
		MOVE,
		DESTROY
	}

	public types	type;
}
