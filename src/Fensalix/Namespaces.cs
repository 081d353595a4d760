// Namespaces that src imports and nothing fills.
namespace Global { }
namespace CallBack { }
namespace LC.Util { }
namespace SytaLor.Notification { }
namespace NewResourceSolution { }
namespace SpriteMask { }
namespace Torbeno.Achivement.Model { }
