// Stand-in for the maker's file-name pattern library (Dial.FilepathGenerator): the fragments of a
// pattern, joined by its separator, name an exported file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dial.FilepathGenerator.GenerationPattern.Enums;

namespace Dial.FilepathGenerator.GenerationPattern.Enums
{
    public enum SeparatorOptions { Space }

    public enum DynamicPatternOptions
    {
        /// <summary>The article's name and number.</summary>
        Article,
        /// <summary>The light source's position in the luminaire, from 1.</summary>
        LightsourceIndex
    }
}

namespace Dial.FilepathGenerator.GenerationPattern
{
    public class PatternFragment
    {
        public DynamicPatternOptions Option { get; }

        public PatternFragment(DynamicPatternOptions option)
        {
            Option = option;
        }
    }

    public class FilenamePattern
    {
        public SeparatorOptions Separator { get; set; }
        public List<PatternFragment> PatternOptions { get; } = new List<PatternFragment>();

        /// <summary>The file name without extension, with the characters a file name can't hold left out.</summary>
        public string Generate(Structure.Article article, int lightSourceIndex)
        {
            // Space is the one separator there is.
            var separator = " ";
            var name = string.Join(separator, PatternOptions.Select(f => f.Option == DynamicPatternOptions.Article
                ? article.Name + separator + article.Number
                : lightSourceIndex.ToString()));
            return string.Concat(name.Where(c => !Path.GetInvalidFileNameChars().Contains(c)));
        }
    }
}
