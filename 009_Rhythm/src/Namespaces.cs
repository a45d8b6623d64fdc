// Namespaces that files of this part import but take nothing from; declared so that their using
// directives compile (see README).
namespace Rhythm.Collections.Generic { }
namespace Rhythm.Serialization { }
namespace Rhythm.Transforms { }
namespace Rhythm.ViewEngines.Razor { }
namespace Rhythm.Security.Management { }
namespace Rhythm.Services { }
namespace Rhythm.Data.Configuration { }
namespace Rhythm.Threading { }
