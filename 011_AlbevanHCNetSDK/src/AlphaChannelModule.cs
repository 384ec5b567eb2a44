/*
 * Implements IAlphaChannelModule and adds no members or behavior of its own.
 */
namespace Albevan.HCNetSDK;

public class AlphaChannelModule : IAlphaChannelModule
{
}
