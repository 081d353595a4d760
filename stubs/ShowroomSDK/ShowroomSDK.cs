// Stand-in for ShowroomSDK: src only imports the namespace (an internal type makes it exist).
namespace ShowroomSDK { sealed class Imported { } }
