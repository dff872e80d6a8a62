/// <summary>
/// Plain class holding one settable string property, blockName.
/// </summary>
public class IReflectProperty {
	public string blockName { get; set; }
}
