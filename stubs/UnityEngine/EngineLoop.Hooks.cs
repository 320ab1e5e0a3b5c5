// Stand-in for the engine's per-frame input, physics and GUI passes: the IO/GUI side of EngineLoop's frame.
namespace UnityEngine
{
	public static partial class EngineLoop
	{
		static partial void BeginFrameHook()
		{
			Input.BeginFrame();
		}

		static partial void PhysicsHook()
		{
			Animation.Step();
			Physics.Step();
		}

		static partial void BeforeGUIHook()
		{
			GUI.BeginFrame();
		}

		static partial void AfterGUIHook()
		{
			GUI.EndFrame();
		}
	}
}
