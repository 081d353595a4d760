/*
 * Holds four private float stat fields with no accessors.
 */
using UnityEngine;

namespace TALNEZO.Battle
{
	/// <summary>
	/// 속성들 
	/// </summary>
	public class TALNEZOProperty
	{
		private float _hp;
		private float _atk;
		private float _def;
		private float _Spd;
	} 
}
