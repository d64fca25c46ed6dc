#pragma warning disable 0618

using UnityEngine;
using DraneVio;

namespace DraneVio {
#if UNITY_EDITOR
	[UnityEditor.InitializeOnLoad]
#endif
	[CreateAssetMenu(fileName = "Curve Asset", menuName = "DraneVio/Config/Curve Asset", order = 1)]
	public class AnimationCurveAsset : ScriptableObject {
		public AnimationCurveEntry[] curveEntries;

		[System.Serializable]
		public class AnimationCurveEntry :  EnumGenParent
		{
			public AnimationCurve curve;
		}


		public float Evaluate(int curveNr, float fraction)
		{
			return curveEntries[curveNr].curve.Evaluate(fraction);	
		}
	}
}
