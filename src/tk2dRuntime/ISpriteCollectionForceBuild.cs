using UnityEngine;


#if (UNITY_WSA || UNITY_WINRT) && !UNITY_EDITOR && !ENABLE_IL2CPP
#endif

namespace tk2dRuntime
{
	public interface ISpriteCollectionForceBuild
	{
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		void ForceBuild();
	}
}
