/*
 * Signature of ISpecialOrderLoader.SpecialOrderLoaded; the arguments parameter is named ea.
 */
namespace DeliveryMaster.Controls
{
    public delegate void OnSpecialOrderLoaded(object sender, SpecialOrderLoadEventArgs ea);
}
