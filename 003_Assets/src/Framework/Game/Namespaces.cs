// Namespaces that the game's files name in `using` lines and that hold nothing the game calls.
namespace PriveLio.Config { }
namespace PriveLio.Json { }
namespace PriveLio.Linq { }
namespace PriveLio.Math { }
namespace PriveLio.Support { }
namespace GalriZo { }
namespace DefaultCompany.BM_BlockPuzzle { }
