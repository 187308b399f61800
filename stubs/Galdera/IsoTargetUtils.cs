// Stands in for the Galdera IsoTargetUtils package: TutorialCombat imports its namespace; the corners it reads come from GameObjectExtensions.GetWorldCorners in src.
namespace Galdera.IsoTargetUtils
{
    public static class IsoTargetUtils
    {
    }
}
