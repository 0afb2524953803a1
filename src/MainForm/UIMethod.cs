/*
 * Int-backed codes for main form UI actions, starting at 2.
 */
namespace MelroLia.MainForm
{
    public enum UIMethod : int
    {
        Finish = 2,
        Version = 3
    }
}
