/*
 * Enums for kitchen products: where each is stored, how it is prepared, its size, and a step type.
 */
using System;

public enum ProductLocation {
	Fridge,
	Shelf,
	Table,
}

public enum ProductPrepareType {
	None,
	Cut,
	Grate,
	CutSide,
}

public enum ProductSize {
	Small,
	Medium,
	Big,
}

public enum StepType {
	Linear,
	Random,
	Part,
}
