namespace RENRABEX.BLL
{
    public partial class ShouFeiBll
    {
    }
}
