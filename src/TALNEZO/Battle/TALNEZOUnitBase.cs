using UnityEngine;
namespace TALNEZO.Battle
{
	// 뷰 담당 
    public abstract class TALNEZOAbstractDisplayBase
	{
		/// <summary>
		/// 죽을때 등 상태 변화에 따른 상황 
		/// </summary>
		protected virtual void OnDied()
		{
		}

		/// <summary>
		/// Each hook is empty here. Subclasses override only the state changes they display.
		/// </summary>
		protected virtual void OnAttack()
		{

		}
		protected virtual void OnHurt()
		{

		}

		protected virtual void OnMove()
		{

		}
	}
	/// <summary>
	/// 유닛의 1차적 요소 
	/// </summary>
	public abstract class TALNEZOAbstractBase
	{
		/// <summary>
		/// Each concrete unit decides how to apply a movement direction.
		/// </summary>
		public abstract void Move(Vector3 direction);
	}
}
