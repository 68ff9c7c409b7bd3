/*
 * Plain container for a scripture's id, title and text, filled in by the caller.
 */
namespace BrilaTra.Models
{
    public class ScriptureModel
    {
        public int ScriptureId { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public ScriptureModel()
        {
            //Clase trivial
        }
    }
}
