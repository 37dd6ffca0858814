/*
 * Declares the host's text source and the two proofreading writing styles.
 */
using System.Windows;

namespace DotNetLibrary
{
    public interface ITextManager
    {
        string GetText();
    }
    public enum PolitenessType
    {
        Casual, // 常体
        Formal, // 敬体
    }
}
