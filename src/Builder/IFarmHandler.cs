using LitJson;

namespace Builder
{
    // The behaviour of a placed farm item's content: FarmItemInstance finds it on the content and
    // forwards registration, clicks, removal, save data and the interaction buttons to it.
    public interface IFarmHandler
    {
        void Register(FarmItemInstance instance);
        void Initialize(bool firstRun = false);
        bool OnClick();
        void OnRemove();
        void OnSaveData(JsonData data);
        void OnLoadData(JsonData data);
        int InteractionsCount { get; }
        bool GetInteractionEnabled(int id);
        string GetInteractionName(int id);
        void Interact(int id);
        bool Draggable { get; }
        bool Removable { get; }
    }
}
