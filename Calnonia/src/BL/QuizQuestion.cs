namespace Calnonia.BL
{
    /// <summary>
    /// A quiz question of a route, with its answers, shown on the detail pages.
    /// </summary>
    public class QuizQuestion : BusinessEntityBase
    {
        public int id { get; set; }
        public string route_id { get; set; }
        public string question { get; set; }
        public string answer_1 { get; set; }
        public string answer_2 { get; set; }
        public string answer_3 { get; set; }
        public int correct_answer { get; set; }
    }
}
