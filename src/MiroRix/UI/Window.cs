using System;
using System.Collections;
using UnityEngine;

namespace MiroRix.UI {

	/// <summary>
	/// A window opened by WindowManager. Opening and closing each take animationLength seconds;
	/// a closed window is destroyed and then runs the func given to SetCloseFunc.
	/// </summary>
	public class Window : MonoBehaviour {

		public float animationLength = 0.3f;

		private Action closeFunc;

		protected virtual void Awake() {
		}

		void OnEnable() {
			Enable();
		}

		void OnDisable() {
			Disable();
		}

		protected virtual void Enable() {
		}

		protected virtual void Disable() {
		}

		public void Open(WindowParams parameters) {
			StartCoroutine(ProcessOpen(parameters));
		}

		protected virtual IEnumerator ProcessOpen(WindowParams parameters) {
			yield return new WaitForSeconds(animationLength);
			OnOpenComplete();
		}

		protected virtual void OnOpenComplete() {
		}

		public void SetCloseFunc(Action func) {
			closeFunc = func;
		}

		public void CloseSelf() {
			// Only a window still on the open list starts closing, so a second close does nothing.
			if(WindowManager.instance.RemoveWindow(this)) {
				StartCoroutine(ProcessClose());
			}
		}

		protected virtual IEnumerator ProcessClose() {
			yield return new WaitForSeconds(animationLength);
			FinaliseDestroy();
		}

		public virtual void FinaliseDestroy() {
			Destroy(gameObject);
			if(closeFunc != null) {
				closeFunc();
			}
		}

		public T CustomInstantiate<T>(T original) where T : UnityEngine.Object {
			return Instantiate(original);
		}
	}
}
