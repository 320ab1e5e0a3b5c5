// Stand-in for Prime31's Etcetera plugin class: only its ScalingMode enum is used.
public class EtceteraAndroid
{
	public enum ScalingMode
	{
		AspectFit,
		aspectFit = AspectFit
	}
}
