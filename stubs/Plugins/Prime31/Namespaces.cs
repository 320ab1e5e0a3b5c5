// Stand-in for namespaces of outside libraries that src only imports (Prime31 RestKit/framework/resources, BDFramework): one placeholder type each.
namespace P31RestKit
{
	internal static class Placeholder
	{
	}
}

namespace P31Framework.Common
{
	internal static class Placeholder
	{
	}
}

namespace P31.ResourceManagement
{
	internal static class Placeholder
	{
	}
}

namespace BDFramework
{
	internal static class Placeholder
	{
	}
}
