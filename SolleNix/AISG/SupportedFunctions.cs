/*
 * Function codes numbered implicitly from 0 (Reserved) through 7 (WeightingFactorFunction), so
 * member order fixes each value.
 */
namespace SolleNix.AISG
{
	internal enum SupportedFunctions
	{
		Reserved,
		AntennaPatternFileDownloadFunction,
		AntennaPatternFileFunction,
		InstalledMechanicalTiltSensorFunctionDeprecated,
		AntennaBearingSensorFunctionDeprecated,
		HeightSensorFunctionDeprecated,
		LocationSensorFunctionDeprecated,
		WeightingFactorFunction,
	}
}
