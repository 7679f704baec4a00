/*
 * Two callback delegates: one takes no arguments, the other receives a single contravariant result
 * value.
 */
namespace ExperimentSDK {
	public delegate void Callback();
	public delegate void Callback<in TRes>(TRes result);
}
