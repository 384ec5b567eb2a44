/*
 * Implements IDecoderModule and adds no members or behavior of its own.
 */
namespace Albevan.HCNetSDK;

public class DecoderModule : IDecoderModule
{
}
