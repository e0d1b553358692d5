// Stand-in for SolidWorks.Interop.sldworks (the SolidWorks API): PropertyManager pages, groups and selection boxes.
namespace SolidWorks.Interop.sldworks
{
    public interface IPropertyManagerPage2
    {
        int Show();
        bool SetMessage3(string Message, int Visibility, int Expanded, string Caption);
        object AddGroupBox(int Id, string Caption, int Options);
    }

    public interface IPropertyManagerPageGroup
    {
        object AddControl(int Id, short ControlType, string Caption, short LeftAlign, int Options, string Tip);
    }

    public interface IPropertyManagerPageSelectionbox
    {
        bool SingleEntityOnly { get; set; }
        bool AllowSelectInMultipleBoxes { get; set; }
        int Style { get; set; }
        short Height { get; set; }
        bool SetSelectionFilters(object Filters);
    }
}
