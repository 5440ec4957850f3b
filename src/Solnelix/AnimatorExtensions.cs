using UnityEngine;

namespace Solnelix
{
	public static class AnimatorExtensions 
	{
		/// <summary>
		/// Determines if an animator has a parameter
		/// </summary>
		/// <returns><c>true</c>, if a param was hased, <c>false</c> otherwise.</returns>
		/// <param name="_anim">Animator.</param>
		/// <param name="_paramName">Parameter name.</param>
		public static bool HasParam(this Animator _anim, string _paramName)
		{
			// parameters needs a controller assigned, so this returns false for a null animator or
			// one without a controller.
			if(_anim == null || _anim.runtimeAnimatorController == null)
			{
				return false;
			}
			
			// Linear scan; names are compared with ==, which is case-sensitive.
			foreach(AnimatorControllerParameter par in _anim.parameters)
			{
				if(par.name == _paramName)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Determines if an animator has a parameter
		/// </summary>
		/// <returns><c>true</c>, if a param was hased, <c>false</c> otherwise.</returns>
		/// <param name="_anim">Animator.</param>
		/// <param name="_paramName">Parameter name.</param>
		/// <param name="_type">the type of parameter to check for.</param>
		public static bool HasParam(this Animator _anim, string _paramName, AnimatorControllerParameterType _type)
		{
			if(_anim == null || _anim.runtimeAnimatorController == null)
			{
				return false;
			}
			
			foreach(AnimatorControllerParameter par in _anim.parameters)
			{
				// Both name and type must match, so a Float named "Speed" does not satisfy a check
				// for an Int "Speed".
				if(par.name == _paramName && par.type == _type)
				{
					return true;
				}
			}
			
			return false;
		}
	}
}
