// Namespaces that files of this part import but take nothing from; declared so that their using
// directives compile (see README).
namespace Rhythm.UI { }
namespace Rhythm.Data.Dynamaic { }
namespace Rhythm.Data.Linq.Dynamaic { }
