/// <summary>
/// Pie cooking stages in declaration order, from selection through filling and decoration to
/// completion and feeding.
/// </summary>
public enum PieCookingStage {
	Select,
	Prepare,
	Filling,
	CapSelect,
	Decorate,
	Complete,
	Feeding,
}
