namespace Run
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any failure starting Explorer is swallowed, so the launcher always exits silently.
            try {
                System.Diagnostics.Process.Start("explorer", "/E,::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\\::{6EC97137-BE18-44b9-BB5B-92240A8D3481}");
            } catch {}
        }
    }
}
