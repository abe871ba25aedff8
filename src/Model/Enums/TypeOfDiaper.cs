/*
 * Two kinds of diaper a value can name: cloth or disposable.
 */
namespace Nortabex.Model.Enums
{
    public enum TypeOfDiaper
    {
        cloth,
        disposable
    }
}
