// Stand-in for DOTween (DG.Tweening): placeholder until the plug-in issue.
namespace DG.Tweening { }
