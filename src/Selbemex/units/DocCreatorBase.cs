using System;
using System.Reflection;

namespace SelbeMex.units
{
    /// <summary>
    /// Общая рамка HTML-отчетов (кодовая страница 1251): начало документа, заголовок со стилями,
    /// открытие тела, блок названия отчета и открытие/закрытие таблиц.
    /// </summary>
    public class DocCreatorBase
    {
        /// <summary>
        /// Строка подвала: программа и ее версия.
        /// </summary>
        public static string GetName()
        {
            AssemblyName an = typeof(DocCreatorBase).Assembly.GetName();
            return "Отчет сформирован программой " + an.Name + " v." + an.Version.ToString();
        }

        protected string docstart = @"<!DOCTYPE html>
<html>
";

        protected string dochead = @"<head>
  <meta http-equiv=""Content-Type"" content=""text/html; charset=windows-1251"">
  <title>Отчет</title>
  <style type=""text/css"">
    body { font-family: 'Times New Roman'; font-size: 10pt; }
    .page { width: 600pt; margin: 0 auto; }
    .page_wide { width: 800pt; margin: 0 auto; }
    .title { font-family: 'Times New Roman'; font-size: 12pt; font-weight: bold; text-align: center; }
    .maintext { font-family: 'Times New Roman'; font-size: 10pt; }
    @media print { .page, .page_wide { width: 100%; } }
  </style>
</head>
";

        /// <summary>
        /// Тело документа для одной БД (узкая страница).
        /// </summary>
        protected string docbody0 = @"<body>
<div class=""page"">
";

        /// <summary>
        /// Тело документа для широких таблиц (две БД, архивы).
        /// </summary>
        protected string docbody1 = @"<body>
<div class=""page_wide"">
";

        protected string doctitle2 = @"<div class=""maintext"">
";

        /// <summary>
        /// Блок названия отчета. Элемент с id "Test2": 0-й узел - название, 1-й - br, 2-й - текст,
        /// который дописывает следующий за ним Createtitle (период "за ... - ..."); его читает
        /// скрипт отчета (год в конце строки). Блок закрывает вызывающий ("&lt;/div&gt;").
        /// </summary>
        protected string Createtitle2(string title)
        {
            return @"<div id=""Test2"" class=""title"">" + title + "<br>";
        }

        protected string table1heder0 = @"			<table style=""font-family: 'Times New Roman'; font-size: 10pt; "" width=""100%"" cellspacing=""0"" cellpadding=""0"" align=""center"">
				  			<tbody>
";

        protected string table1_Bottom = @"    	</tbody>
		</table>
<br>
";
    }
}
