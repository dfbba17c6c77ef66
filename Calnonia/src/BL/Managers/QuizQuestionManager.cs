/*
 * Reads one quiz question from DataManager by its question id.
 */
using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class QuizQuestionManager
    {
        public static QuizQuestion GetQuizQuestion(int question_id)
        {
            return DataManager.GetQuizQuestion(question_id);
        }
    }
}
