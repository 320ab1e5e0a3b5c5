// Namespaces that src imports but from which it needs no type; declared so that their `using` lines bind.
namespace Valtelor.Model { }
namespace Valtelor.Responses { }
namespace Valtelor.Services.Multiplayer { }
namespace Valtelor.Services.Queries.Filters { }
namespace Valtelor.Services.Responses.Profile { }
namespace Valtelor.Services.Responses.UserManagement { }
namespace Valtelor.ExecutionObject { }
namespace Valtelor.Services.Core { }
namespace Valtelor.Services.DTO { }
namespace Valtelor.Services.Entities { }
namespace Valtelor.Services.Responses.Ads { }
namespace Valtelor.Services.Responses.Connection { }
namespace Valtelor.Services.Responses.Connections { }
