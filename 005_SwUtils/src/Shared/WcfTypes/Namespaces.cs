// The quoting service's customer and work-center contracts: 005 names these namespaces in its using
// directives (RmSwPartInfo.cs) but uses none of their types.
namespace Shared.WcfTypes.Customers { }
namespace Shared.WcfTypes.WorkCenters { }
// Likewise `using Utils.Extensions;` (RmSwPartInfo.cs): nothing of it is used. A namespace without types
// is only seen inside its own assembly, so it is declared here.
namespace Utils.Extensions { }
