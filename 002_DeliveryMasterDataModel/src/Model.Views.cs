namespace DeliveryMaster.DataModel
{
    internal class ObjectSetToObservableCollectionConverter
    {
    }
}
