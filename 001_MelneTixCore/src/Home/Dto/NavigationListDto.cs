/*
 * Three string properties with no logic or defaults, so each stays null until set.
 */
namespace MelneTix.Core.Home.Dto
{
    /// <summary>
    /// One side-menu row.
    /// </summary>
    public class NavigationListDto
    {
        public string TitleName { get; set; }
        public string IconName { get; set; }
        public string Desc { get; set; }
    }
}
