using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvteRia.Utilities
{
    /// <summary>
    /// Wraps another paginator and shifts each page's content down; page count, size and source are
    /// passed straight through to the wrapped paginator.
    /// </summary>
    public class HeaderFooterDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator _paginator;
        private readonly string _headerText;
        private readonly string _footerTextPrefix;

        public HeaderFooterDocumentPaginator(DocumentPaginator paginator, string headerText, string footerTextPrefix)
        {
            _paginator = paginator;
            _headerText = headerText;
            _footerTextPrefix = footerTextPrefix;
        }

        public override bool IsPageCountValid => _paginator.IsPageCountValid;
        public override int PageCount => _paginator.PageCount;
        public override Size PageSize { get => _paginator.PageSize; set => _paginator.PageSize = value; }
        public override IDocumentPaginatorSource Source => _paginator.Source;

        public override DocumentPage GetPage(int pageNumber)
        {
            if (!_paginator.IsPageCountValid)
            {
                _paginator.ComputePageCount(); // تم استخدام ComputePageCount لضمان الحساب التام للصفحات
            }

            DocumentPage originalPage = _paginator.GetPage(pageNumber);

            // حاوية جديدة للصفحة
            ContainerVisual newPageVisual = new ContainerVisual();

            // حاوية لإزاحة المحتوى سفلياً
            ContainerVisual contentContainer = new ContainerVisual();
            // The original page's visual is placed inside this container so the offset moves it as
            // a whole.
            contentContainer.Children.Add(originalPage.Visual);

            // إزاحة المحتوى 20 بكسل لأسفل لإفساح المجال لتقسيم أو هامش علوي
            contentContainer.Offset = new Vector(0, 20);

            newPageVisual.Children.Add(contentContainer);

            // The page is built at the wrapped paginator's current size, so changing PageSize
            // afterwards changes the size of returned pages.
            return new DocumentPage(newPageVisual, _paginator.PageSize, originalPage.BleedBox, originalPage.ContentBox);
        }
    }
}
