using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

namespace IS.GTNExpert.Platform.Common
{
    /// <summary>
    /// Работа с исключениями
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>Тексты исключения и всех вложенных исключений, по строке на каждое</summary>
        public static string GetFullMessage(this Exception ex)
        {
            var sb = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }
                sb.Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>Имя вызвавшего метода в виде "Класс.Метод"</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodName()
        {
            var method = new StackTrace().GetFrame(1)?.GetMethod();
            return method == null ? string.Empty : method.DeclaringType?.Name + "." + method.Name;
        }
    }
}
