/*
 * Implements IBehaviorAnalysisModule and adds no members or behavior of its own.
 */
namespace Albevan.HCNetSDK;

public class BehaviorAnalysisModule : IBehaviorAnalysisModule
{
}
