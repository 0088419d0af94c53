using UnityEngine;

/// <summary>
/// 加速度センサー
/// </summary>
public static class AcceleroMeter
{
	public static Vector3 acceleration { get; private set; }

	[UnityEngine.Scripting.Preserve]
	static void Awake()
	{
		acceleration = Input.acceleration;
	}
	[UnityEngine.Scripting.Preserve]
	static void Update()
	{
		acceleration = Input.acceleration;
	}
}
