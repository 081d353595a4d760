// Stand-in for Vuforia: src only imports the namespace (an internal type makes it exist).
namespace Vuforia { sealed class Imported { } }
