/*
 * Builds BACObjectCreation wrappers inside this assembly, always passing false as the base
 * constructor's second argument.
 */
namespace VelbeRex
{
	internal class BACObjectCreationCreator : BACObjectCreation
	{
		public BACObjectCreationCreator ( object inWrapper ) : base( inWrapper, false )
		{
		}
	}
}
