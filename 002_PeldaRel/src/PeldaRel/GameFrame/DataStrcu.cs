/*
 * Pools instances of a behaviour. GetT reuses a free instance or clones the prefab under the
 * prefab's parent, and then calls Prepare. GetT does not record the item as displayed: the caller
 * adds it to alreadyDisplay, and ClearAlreadyDisplay recycles each of those back onto the free
 * stack.
 */
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldaRel.GameFrame {
	/// <summary>
	/// 数据抽象
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class DataStrcu<T> where T : Behaviour, IObjectPoolObject {
		//标准类
		public T prefab;
		//可用的列表
		public Stack<T> freeToUse = new Stack<T>();
		//已经展示的列表
		public List<T> alreadyDisplay = new List<T>();
		public DataStrcu(T @ref) {
			this.prefab = @ref;
			this.freeToUse = new Stack<T>();
			this.alreadyDisplay = new List<T>();
		}
		/// <summary>
		/// Leaves prefab unset, so it has to be assigned before the free stack runs empty.
		/// </summary>
		public DataStrcu() {
			this.freeToUse = new Stack<T>();
			this.alreadyDisplay = new List<T>();
		}
		/// <summary>
		/// 获取一个可用的类
		/// </summary>
		public virtual T GetT() {
			if (this.freeToUse == null)
				this.freeToUse = new Stack<T>();
			T val;
			if (this.freeToUse.Count > 0) {
				val = this.freeToUse.Pop();
			} else {
				//新实例化
				val = this.instantiate();
			}
			//准备使用
			val.Prepare();
			return val;
		}
		//清除已经展示状态--转移
		public void ClearAlreadyDisplay() {
			for (int i = 0; i < this.alreadyDisplay.Count; i++) {
				this.alreadyDisplay[i].Recycle();
				this.freeToUse.Push(this.alreadyDisplay[i]);
			}
			this.alreadyDisplay.Clear();
		}
		/// <summary>
		/// 实例化
		/// </summary>
		protected virtual T instantiate() {
			return UnityEngine.Object.Instantiate(this.prefab, this.prefab.transform.parent);
		}
	}
}
