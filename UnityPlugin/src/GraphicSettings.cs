/*
 * Serializable bundle of on/off graphics options, one two-value enum per setting.
 */
using UnityEngine;

[System.Serializable]
public class GraphicSettings
{
	/// <summary>
	/// No initializer, so vsync starts as Disabled, the enum's first value, while the other four
	/// start Enabled.
	/// </summary>
	public GraphSettings_Vsync vsync;
	public GraphSettings_Shadows shadows = GraphSettings_Shadows.Enabled;
	public GraphSettings_PostAA postaa = GraphSettings_PostAA.Enabled;
	public GraphSettings_PostSSAO postssao = GraphSettings_PostSSAO.Enabled;
	public GraphSettings_Bloom bloom = GraphSettings_Bloom.Enabled;
	
	
	public enum GraphSettings_Vsync{
		Disabled,
		Enabled
	}
	public enum GraphSettings_Shadows{
		Disabled,
		Enabled
	}
	public enum GraphSettings_PostAA{
		Disabled,
		Enabled
	}
	public enum GraphSettings_PostSSAO{
		Disabled,
		Enabled
	}
	public enum GraphSettings_Bloom{
		Disabled,
		Enabled
	}
}
