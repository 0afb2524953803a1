/*
 * Int-backed codes for patch form UI actions, starting at 1.
 */
namespace MelroLia.PatchForm
{
    public enum UIMethod : int
    {
        Extract = 1,
        Download = 2
    }
}
