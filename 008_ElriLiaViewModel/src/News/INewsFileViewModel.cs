namespace ElriLia.ViewModel.News {
    /// <summary> A view model whose view shows an HTML file. </summary>
    public interface INewsFileViewModel {
        string FileName { get; }

        /// <summary> A link in the file that the view does not follow itself. </summary>
        void ShowDocument(string fileName);
    }
}
