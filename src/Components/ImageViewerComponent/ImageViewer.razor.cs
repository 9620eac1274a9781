/*
 * Keeps an in-memory list of attached files for a Blazor component and turns each one into a
 * source an img element can show. Callers add files with AddImagesAsync, read them back with
 * GetImages or empty the list with ClearImagesAsync, and each of these calls that changes the list
 * asks for a re-render through InvokeAsync. When a file has bytes and a known image extension, it
 * is shown from those bytes as a base64 data URI; a PDF gets one fixed icon and any other file
 * gets another. Removal takes two steps: a first click records the entry in deleteImageGuid as
 * awaiting confirmation, and confirming flags the file as deleted and reports it to the parent.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ImageViewerComponent
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using Microsoft.AspNetCore.Components;
    using Microsoft.Extensions.Localization;

    using Zenlaria.Lms.App.LoanApplication.UI.Resources;

    public partial class ImageViewer : ComponentBase
    {
        /// <summary>
        /// Display entries in insertion order. Each entry wraps a caller's ImageViewerImage with a
        /// Guid generated here, so the same file added twice becomes two separate entries.
        /// </summary>
        private List<ImageViewerInternalImage> internalList = new ();
        /// <summary>
        /// Extensions are stored lower-case and without the dot, which matches how
        /// GetImageDataString normalises a file name before looking it up here. Each listed value
        /// is also used unchanged as the subtype of the data URI it produces.
        /// </summary>
        private List<string> imageExtensions = new () { "jpg", "png", "tiff", "bmp", "jpeg", "gif" };
        /// <summary>
        /// Fixed data URI returned for files that have bytes but are neither a listed image type
        /// nor a PDF.
        /// </summary>
        private string fileIconBase64ImageData = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAIAAAACACAYAAADDPmHLAAAAAXNSR0IArs4c6QAACZVJREFUeF7tnXfoHEUUxz+W2KLGgi3G2BWs2BJjRQWjxoJgQY0lWIIVu1iwocYSxRIVG/lDUeyCFRELohKjxhYx9o4Y7C0mNr7JbDzO3O/2Nzd3Mzv7BkISuJ15895nZ2d33nxnPsKVIcCuwDBgKLAEMH+46itR0+/Ap8Ak4DHgc+DvlC2fL5BxOwBHAlsCywOL1jD4hSsFwTfAZOA+4Eng+0B+Dl5NCAAWAW4A9gMGBrewuhUKhM+Aq4B7U4UgBAC7A5cC61c3Vl21/EPg8lQhCAGACB8DLOXc+Kwb9qYBM7rq2rQqPwzYxc19mi1LFoJOARgE3AmMBBZwvb4CuMlNhv5MK0ZdtUaj4BHAsi1aSRKCTgFYB5gIbNXQ6QOB+4GZXXV3epU3A6CJoN6ENCEuSnIQdArAhsAtwPCGTo5yr0Dphai7FjUD8Lh7I1ovZQgMgHBQNAOgR+NzwD7ANqlCYAB0F4DL3ChweqoQGADdBeB84AtgayBJCAyA7gPwvhv+k4TAAOgNAGpFbwPJQWAA9A6AJCEwAHoLQHIQGAC9ByApCAyAOAAkA4EBEA+AJCAwAOICEB0CAyA+AFEhMADSACAaBAZAOgBEgcAASAuAnkNgAIQD4CzgeGBFV+WjwBnAVI8mevbZOCYACwILR0gfV7ZuN1LVlAml1b+1XcA/ACa4lLnpXYDgbOAR4FePuudeEguAEcChwOpApzb0t//auHEH8DIgGEIVpcVdB2zqKvwD+NLlRvq2o5FAaXcrALphGss9wLmAkm+9S6fO90kJWwUYB+zZIoPWuzMlL9Qd8xSgO8hneG7VzJLAJcBBDRnSJU3y+tl3wJnA3cCPXjUEuPt8ANjYZQ035hH62u97nTZsjAae962gxXUa/pUFpPTwxmTQwM3Mre5mdzN94ttAjBFAd8rJwNiGCZOv/T7X/QPIccrh83ZcHw1vAOzlRjjdIN0E4RngJOANH0fomhgAqF1tJNUIoBlzsZ/Atw/9ve5r4FW3bWtWfy8u+fvlgFWBld3foSDQnGkPYLCz43V3I2k+41ViASBjtadwoQAQ9rfjvwHdCnyzLYJ78YCQa96k183iTeNN4Ci3G7m/fpj9+5gAeBlc84s0wTzPAKgvBQZAfWM/u+cGgAFgj4A6M2AjQJ2jb4+AmkffADAA7BFQcwYMAAPA3gLqzEBWI4BUxUJ9J5ceT5mki0LEMjWIytqfDQA7uYwgrZh1uh6hYCr9Sku8r7UQp9Lq2SHAdg661AB4z9k/pc1CVRYArOHW4iUmtVigSCjLR8pkFwESZGguJwDHAWq718vPZbr4ixOSVEaRYG5VsgBACRNSFpOucMgigcoTWyRHKAVNWsatNPxC2uFbl9LUTgG0xJs1AHruHw3orlRiSIjSTn9PyhxK0d4xUT1j3fXKUNIo9kPuAKh/ygTayN2RISTlv3J3jlS55yXPruQTJVHoT6jsnBDgFnUoe1h3vuxXylrWI0DROT2L9SfEJFAZPmV0+QdE2IdQBpSy9mcxByjjEPvNvD1gANScDAPAALBPwXVmwEaAOkff8gFqHn0DwACwR0DNGTAADIA83gL09U+CCqvNQ/igbjGWSso7gDZ6alWwr5LNCKDTtQ4GVkr002wvIdTncIk96PDNB9ocMJkFAJsA44FtAX2btzLHAzpfSMvZGgmyXgxSFtDtDgAL/n8e0N0v2Zp3cwdAYke7OYkWjQISU9Aw+DHwU02IkNCDlFJUtBT8gksJewmQfkHWI4A6p1QwiUVpDqD1eU0KFfxeCTfE5kwHSkocQ0XpbFItkW5Ru8TWLOYAsZ1f5fYNgCpHL4DtBkAAJ1a5CgOgytELYLsBEMCJVa7CAKhy9ALYbgAEcGKVqzAAqhy9ALYbAAGcWOUqDIAqRy+A7dkAoEMQ9gY2b9ghLM17HbIQo0iroPg0q21mD7vVuVY6/Os6+zdzn6997Va7Or1EYs93AV+06XwWAGiH7sVO9VqCDcVJGDOBv2JE3wW/2Daub/M6VeQ0d7CE7GosWrzSNnSpduvf2pLma7eg015ACUTc5s5R0OJQq5IFALprbgS2iBTsss1KlVuiE982XTAMuN6NXmXrKvO7F92hUxK5yBqAZYALXIrz0mU8E+E3b7sRQAcyNA/vGsEuBHRIlIbwUOUa4Erg89wBUP/WdDkByglMTbFDS7LKztEd2So/YS1nv5JbQtgvVRMJRHxUB4mYAnDd/coLCKEPEOouVD2alClHr93ELqT9mmwqIbTdFvcs5gAhg1W3ugyAukW8qb8GgAGQx8aQmsfRu/s2Ani7Lo8LDYA84ujdCwPA23V5XGgA5BFH714YAN6uy+PCrACQWqi+pYf4lFr18Gr1sd3WcPUxGwB2dXLxQwMphVYdAK0BaOVxEjAj98Ug6fVKGFkQpKjbGwMmLUA96FYZp+UOwHrArcCIGJ5OuM0ngVOBt3IHYCBweOIHOPSak6kuS+oR4OfcAVD/lAqmR4GSQ1JbDu518NXedEAQtMpBLGzKZhJYdMiCP8cTygvs65yAbAGIcbdVuc3sRoAqByOG7QZADK8n1KYBkFAwYphiAMTwekJtGgAJBSOGKQZADK8n1KYBkFAwYphiAMTwekJtGgCJBEOrmDqJPITcvXYI6zOwloJr9yk4kXj2ywwlsBwPHODWNDr9nK3rdWSsdkzfM4/dyI3G2QjQr1B158fDndy9Tj8vtA1CtCTBaB2onf328BDOilmHspikD7Bzg6pICHvuhtm7frJPCAnhrJh16BGwvcvP0zb3TkcBzQGkRzAReKWNYrg9AmJGvqFtnfMzBJDse4g5gLajS5uor3xANW8AJAJALDMMgFieT6RdAyCRQMQywwCI5flE2jUAEglELDMMgFieT6RdAyCRQMQywwCI5flE2jUAEglELDMMgFieT6Td5ACQ7Lu+Yeso+KLsCzzkFDcT8Vs2ZujUdYlY6+hZlcnAMW4NwauTOrK1k6Jv4VrDHtmwz19S8BPccaid1G3X/t8DEpMeAxQi2/cD57Q5cLpPP3YKgK7XufcamgSDitQunnaHIPS109UCXN4D8q3yD3YEBjeoqowHrnYHUJevreGXnQKgqka7dWwpaBdFgdcKV/NhC15G2kUMAFZoEtTQ6uGxwOMlhK1bujAEAMUJGvsDgyxYPfPAOODaTh+1IQBQj7XXfx9gLCANfSvd88AU4A7gAXe4hO9xNbMtDAWA6pLowyh3lMoa7v+dZst0z43VqnmWSxj5EHiiIYO4jKZAnz39F/+ImK6tD/Y+AAAAAElFTkSuQmCC";
        /// <summary>
        /// Fixed data URI returned for files with a pdf extension, in place of a preview built from
        /// the file's bytes.
        /// </summary>
        private string fileIconBase64ImageDataPdf = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAIAAAACACAYAAADDPmHLAAAAAXNSR0IArs4c6QAAFktJREFUeF7tnQl0VFWax/9vqXpVSYCwhl02kUVkC7ssIouAKCC4jFs7NnKmbXuOPWd6+nSPc+zu06OeccY+LoxL22q7TCuK2i7IKohsIrLITkIgEAKEBJJUpeqtd853XxIq+1KvqKLqvXNywiHv3Xfr+373u9/33e/eEuDQdezYsZ6C1zsHJhvLIPSGwNoAEB1q/qpoJhQMS2cvXCgxTOuo5PW+2dEv78vOztYTufOCE53LyTlxEyRxqSCw8WDowgB/qimf5BgKqThdeJaFwuFyWZIO+LzKKkXyvjl16thTTsg5Fm1EDUBeXp7PgrQcAu5kjKXHopNXS5sEwKkzhQhWhCAIAhNF8Vya4n3L7/G/lKgQRA1Abu7JW5mIpwEMvVoUFat+RgJQ9Q6JIPApbyYqBNEDkJf/PwzsIQCZsRLs1dJufQBQ3xMZgqgAyM3NbcdE+T1BEGYzxqSrRVGx6mdDACQyBFECcHogE803AEyMlVCvpnYbAyBRIYgOgFOnhlmG+ZoAYdzVpKhY9bUpABIRAhcAB2loDgCJBoELQBwASCQIXADiBECiQOACEEcAEgECF4A4AxBvCFwAEgCAeELgApAgAMQLAheABAIgHhC4ACQYAFcaAheABATgSkLgApCgAFwpCFwAEhiAKwGBC0CCAxBrCFwArgIAYglBSgEgVAQg5xyAUFIMKH4YAwbB6tgFEJ2pZTEMA3n5BQgEKxzE6nJTsagsSgkASPFS7mF49u2EVHACghoGk2Swdu2hTpsHc+BQMI83aqUxxpBfcBaXSstgWVbU7dXXgNMQpAQA3u0b4dm5CWLhaQi6VkOuZs8+UGctgjlgCJjHE7XSioov4nxRMTQ9dtsBCAKfT/kveIW/zp0ypSiaTic9AHLuISirP4aUnwsmS7B69oHZuTvEorOQTudxIPRRk6DOuM2eDqK8dN3AqTNnUVYeAFmEWF1+n7LXI8vLZk+fvCOadyQ1AGLxeSirVkA+tBeCpkKbMB36yAlgmR0gnsmH8tVHkM6eBktvg9B9j8IYMDgaWVY/GwyFUXThIsrKy2GapiNt1m5EFEXN7/M+m+HNeHHKlOzC1r4kqQHgo//v70E6kw+j/2Cot9wBs1c/QJK4H6B8+T48P2yDEA4hdP/PoV8/yhGHkMZ9OKyi+GIZ3yRimgb3CVpiELhiKrUj0D8iNFX1T0mSfpQlcWk0ViCpAfDs2Q5lzcfc3GvT5kKdPAusbfvqwaJs+hLezWsglF5E6M6fQh8xDnDAGaQXkLJVXUd5IARV0x2dDqqUJkpCsQTpzknjhm9wLUA9ElA2r4Z301cQSksQuuMhGKMmgHmV6js9322Csv4ziCVFCN92L/TsG8H8aa2VZZ3nyBLouolghQrNMByFgF4mS1KpBGHxmFFD1rW200ltAZS1n8C7dT2EQBlC91WaeOlyzO/dsg7ejV9CvFSM8MIHoI+eBKb4WivLep+zITAQDGnQdGchkCWpTIJwhwtAAyrzbloF7+bVEMnE370M+vAxgHw51FO+XAHvjo2gPEEFOYHXj+b+gdMXTQe6YSIYUh2FwAWgCU15dm0BWQGKBsIL7oeeTSOcdq7bl/+9l+H5cSdPCoUeeAzGwOud1n11e2QJDN1AoBqC6F/lkaQy0bUADQtSPrwPvi/eh3j2NNTp86FNmgnWth1/QCi7CP//vQI59zCs9p0QuvsRmH0HRq+VJlogX4D7BLoZtU/gAtCEsKXTJ+Bb+SakU3kwhoxEeO6dsLK686fkI/vg+9yGw7x2KMLz74HZrVfMAXDSEsiyWC5J4qIxN7hOYL2Ko1ifzLx8eC+stu0RvvsRGP2v4wG2d8PnUL5dA6G8FNrkWdCmzIGV2SHmAPAXVPoEl6eD1mUMZVkqB6w7xo8ctra1HU/qKICEQtk+7/avIYQqEJ5/N/TRdqjnf2c5PPu/BywLoSX/CGP4eDBv9AtCLVEEOYYcAq110YEsSuUQXQAalbl84Af4Vq2AeO4M9GHZPBvIfGnwv/u/kI8fhtWhM08Cmf2uA4SoxkNLdF99bzQ+AU0BAHMtQGOSF8suwbfidchH93PFh2+/FxBEKOs/5VDYvsESWFk9WqXAaB/iPkErLYEkiQFBYIvcKaAxLTALyrrP4N22ns/3+vhplKjnQFD8H561EPqE6WAZbaPVZVTP8+mARwfNnw5sAMRF40cOcX2AxqQvFZyE7yOKBo7D6twNghri2UGrTSbCix+CMXCoI4tAURFAGcMWQiDJYkCAC0DTcjd0KN+shnfLWgjBAHf8wCzo14+GOmcxrC52aJgIV0sgkGUpIEFYNMa1AE2rTig+j7S/vQbpxNHqmykvoI+bCpaW0XQDV/AOnjauUKE2MR24FqAlSrEs0NoAj/3LLsHKaIvwXUvt9K+YeCfaNgcCSRKDgiAudH2AZoIg7/0OvtUrIRYV8iJQCgn17MlgaYl5wKluGAhUNLyK6ALQTMVX3aZ8/j68322CEAry/6IaQHXOEhiDh9eoE2hhszG9vbFkkQtAC0RPMb9v5VuQ847ynL9YWgIhWA6zZ1+oc5fAoESQJLegxSt3a0PTgSyJQUkQF7pOYDN0QaVfyqZVvDoofMtiXidIC0KCrsMYOhLqzAUwu/aMSzawGd23Q8RaaWMXgOZIjs6tLymC7+O3IR87AKttJkJLHoZgGVDWfMJLw6lMzBg+DupN8xwpDW9mt1p8W1VRiVq5duCRxKDoWoCm5RhZGKLdOBPq1LmAPw0yFY1+/QUvGKFQkGoCtRtnwWrfselG43RHJASigAqBYeH47GFrWtudqFY/cq+Co2KpHMz36Tt8bwCv/Ll7KYzBI+zS8GAA3q3r7NXCsks8HUx7B7TxN4G1TdzDz6sgMEyzAgJbOH6EC0CDA8Ae/Z9CLD4HffhYqLMX8XRw1UUl4VQ36N21haeHqWxcnTLbLhCN8/pAY6OaIKgIqRW6ZbgANCQoseQCfH9/F/KRH6kgj5d9EQSRhaH0rHixGN5NX8KzeztfIKISMV4inp7BrQT9H/+thQGrZvEG30+oKGBeH59GrM5dYXXK4j+8xFyIXZJJ080TOsMDw6/rt9mdAuqRgGf711A2fA7x4gUe5qm33wuz+zXVd4rlpTwpJBbmw7N/N8T8XL6FjC6aApgoQTB0Dg9FC7BMe8dH5CWKYFRJTFvMZQ9XOvP5wTI7wrh2KN9txNpkxia6YNjPBGvptX37bncBqCUBPvo/fZsv+8IwEFr8EMx+gyCWXeR1AGLhKYgl5yEGyu0RXhEEaOdwLQUzGsFcuZVKJmVX/pBPwYtIdA1CRYUND6vcFi7JPOIwr+kPffx0mL37O7L7OPJjChD2iRAe6du3V6s3iCatE+j9di036+KlEphZPXjBB2UAKflj/w5C0Elhl0c0bRK1OnTi5lwqPMXBoPpB+j/yCWhfIZWNCaR0QQTjvwVuGQTD4I4kFaLSxlPpzEm+55DuN/sM5FvT6LcTW9Cr/RcXgLqGT9C0yp2/H0KmlT/TBPOn20rSaITbI5SUSs6g1bEzj/2t9p0BfzqYz8dHvHxgF7w7NvF9g7RbiOZ0few0vrmEQKnvommCAAOdRHLiGDy7t4FqEeji5Wgzbuc+glOXawEiJEkjnc4AkHIP2aPwXAHfAVx1kRJZpyzQgRBGr/62k0bLwD6fPWfThpGIVUEazZ6Du0H7B2m6oBFOkBjDRkMbNdEuIZMbTh0L4QpIeUfhW/Uhf57eFbqftqAPcUr/cAGozPLRPE9xvnjhLDfDXPGM8ZHPD4TocQ0335Tg4WaewjvaBdxEEShVEkv5OfB89w3kowdASqXnKWVMDh4dLWNl9Wywmph8AuWz9+zoQg2j4uFfwhg03AXACQmQqaX9/yRcseAkxPJL3NmLvIyR46GNmwazc1fbbLdmscfQeSrZu3MzPLu2QqD3iBKsjDY8Z0DVxFRTQM4eFZ3WcNJCFfB98Gd4Du3h+xJC99DuI9qX4MyVmhaAMV7OzefXEznck0fleTxmt54QSy/ZsTwldBbcB33w8Dpxf2vEz6eYE8cgHdsP+ch+ULUx+RNk2ilk5H5E154we/eD5UvjDiAdSOXZudkOQwcPR3juXbC6Old9nHIAiBfOQT74Azz7f7Dn5UpTT8u7xg1jIBXmQzp6kJtqfewUqDffxuv+Hbt0DTx3QCuJxw7wBBMlkXh+QJK4BaDsIYWHgmlURx0MAvSpt/C9iRQaOnWlDACCZfGRR145OXqUsiXvnpI6NLLohC+h5DyULev4Xj8ajeH5/8Dn6cYctVYrgqaF8jLuaHLHszDfnobIKtQ6E4i2mxkjJkAfPZFPRa2ahhroaEoAQKaU8vmeH7bao17XeEEHVzzNvV268/3/ypqVkHIO8owdrfhpU+fGfq+fadpJpMr8Ajmh0umTfBsaXWQNjD4DYPUeAIt2JTt0IGUVD0kPAFXteDeuAm3vogwejS4a1dqkGXyuJcdOCIehrPuEQ0LZPLNHH6jz7oLRb6Cjo6051oK8fl52blY6ox4PLAo16VCKGGw7S2oAaA5VvvgAnl3f2mlaSqaMmsCXaq2efatP9uSrfZTvLyrk4Z128232UXAJWujZHJCae09SA+DZs4ObdTrhiy5t8mxoY6fYmbTKcE46mQNl9Upe50cLNgSHNnWOXdUTgxHXXMVcqfuSFgA60EH56kPIx49wxao3zeULKlZmx+psHYVlyuqPIP+4i2/1olhcnXl75TmAiVnc6TQYSQsAKda77WueV+dFHDMX2Nu3IkY1r+TZuIrH2Ga33rzQg+/xc+icP6eVFYv2khIAirN977/G42xesj37Dtuhizjdy7P3O368G4Vf5GRpN8+HPnJiSsz7NTKNybgaSKGcj453LTzFq3SpSDOyPo8rf/NqvsrGwKBPmglt4gy7kDMF5v2kByDyeNfamzfpRC/v2k8gn8yxnb5xU7lzyB1Dh2PsWJhsp9tMyimAEj78bL8L5/jcr028mX+7Bx305N22AeLJHF55Q5k1bcotMLN6xuRwR6eVFYv2khIAWtblZ/udK4A2dirMawbwil5agJHOF/CFH6P/IKizFvK/OZlajYWSYtlmUgJAI9//Pu3jP2YXZnoVnlqlHyaJMIaNsfMBvDzr8sHPsRR0oradlADQmj4P8b6hM35LqmVPYSBl+KjK1urUNTaLPImq6VRbDKLDnCgZRGEezfe0pGt16Qazcze7jCsBD3SIBzvJaQGqJEnr6eGQvdau+O3cf4qFeU1BldwANPXp3b+7RaGpzoBrAVKcABcAFwB3a1gqM+BagFTWPt+16G4OTWkEXABSWv2uBUhx9bsAuADE3QfYsnEMa9dpuSCK2SmvjTgIgJnWQUkSH+47ZEh8jog5/cy/LxbLSv8A0xwUh8+f8q9kPn8JkzxLej7xdHy+PLrwP37xoHj86BNCONw/5bURBwFY7TuGBI9vQdbyd+NzUKQLQBy0HvFKF4D4yj/ub3cBiLsK4tsBF4D4yj/ub3cBiLsK4tsBF4D4yj/ub096AKQuXeHNngixfad6hW1dKoZ19gyMk7kw6ayeWsezVD0kZnaAMm4KxE5d6rTDNA3W+UKY5wpg5OeBVZ5FUN8Lm+pP7WeMEznQ9+2CVV4aE1iSHgD/zPnw3bIAUof6AWCqyhVmXrwAbcdmqDu+gVV6qY6w0xbdB9+02RDb1P16WGZaYLTnIBSEtn83wl99AvN8Yb0Ka6o/tR+yysoQePNFaPt2XT41xEEUkh6A9Ht+Ct/MWyG2ade42CwLZvF5BN9aDm33DtCojrza/usfoGRPbLKc3CovQ3j9Fwh99TGs4qI672x2fyqfNIuLUP7SM9D37758iLQLQPMlkH7vI/DPmAchoy2CH7wBI+dIjYel7r3gHTYKnkHDIKRnQN22EcG//QXmmVM17mv3m6fhHTkO5vmzCK1aCbMgv/rvgscDqXtv+GbMg5TVHdalElSsfBfhzevA6DSyiKup/tT+ZEwNwzh5HIzOD47BlfwWIAKA0v/8NR/dkZeQlgG5Vx9kPPRzyP2v48or+9MfoB/YUy8ApIzAK89CP3bo8t9FEWJaBpSps5A2bzHEzlnQvt+KwLuvwTx9okEA6utPDHTcaJMpDwBJR5A9SLvrJ/DdPA9iehuUv/LfULdsAI2+qqvKAtQLQOVNYttMZDzyOLyjJoBdKkbZC09BP7TPBaAxBGO9FhBpchsbcb6b5iDtjvu4CQ+8/TLCG74EC1w2u80BgD5nxoM/A7UlKD6UPvMbaHt2ugBcFQBMnoG0JT+B1K0Hgu++itC6L2rM380FoCngmvq7OwU4LIHmCtznApCcy8HNBcA/+3akLbgHYqcsBN54AeGNq2skdFwL0PDIjOo7gxLBB6DsXPqDj8I7ciz/voCy5/9oRwsRWcFYAGDkHoFFh0NHXCwchrZ7O7Tvt8Us+xf5vpSKAgJ//hP0wz/WELjcux88I8fCO2IsTxbph/cj8JfnYeQda34Y2ECcX5/TGWmR6h1TpsnhC773GoxTNUNIh2dH3lxKAUDJHYsOYo64xIw2ENt35F4701RUrHgL4Q2r6oy+WFgASipRCrmGBQiUIbT2Mzsb2ciaglMwpBQAjQmNUq7q1g0Ir/sC5tkCwKr87r7Kh2IBQOCt5TCO7K8JgK7DPHemDhhOKbx2OykFAGX3rIsXas25KqxgOWg+NnIOwSyhFcGa3xtED8QCADcTCOBKOoHlLz8L/eDemoOAvhNQ18CCAf67zte6xtACuABcYQCiEbhrAZI4DGzO/NpcANr87FdQJk3nTmT583+EftBdC2hUvldyCoi1BfAOH4P0e5dC7jMA2oE9CL71EowTuTU+f3MTU82B0ol7UsoJdAoA9dv1sIrP15G/MmUWPINvgKAoCH32ASo+XwGrpKbT6QJQS2xXmwXgpV+BMjDDrAOA2MHOJ2h7v0fFh3+FnnOozjeRugBcYQD88+9E2q1L+IHQZc/9HvqB3a2ynG0e/TWUidMgNHK2MJWDUUWR+s1aGHROsarWeZdT/WnVh6jnoaSfAqg6xz99Li/xUim7FrHG3xIhSr36glYMpc71VAVT8qa4COapPBi5R3ltYe3vIK56l1P9aUnfG7s36QGgDy926GTH+REVPq0RILVDJr7OZVlg4RBP3TJDbzCXUA2BQ/1pzWdIuExgwW//+S4578jvBS080IkP5LbRMgmw9p0C8PoWZb30ztqWPXn57qiWg4v/ZdkQ43TO64Jpjm9tB9znWi8Bq2vPXKFN5oNZT724pbWtRAUAe2yOclbNWCGVl86Frkmt7YT7XOskYPUf9LHVtcdvuz/+RESZc8vaigoAelXB7371pJx76J+EivK6HlbL+uLe3QIJWJkdVda5yzLWZ8SK7suW1VyXbkE7UQOQ99xTfXwnDi+XLpybATXsacG73VujkIDVpcc7Ypcuv+vy5HM5UTSDqAGgl5/7t8eGW2rwl1JRwW1Q1cxoOuQ+27gEWLv2pYIgvgN/+uul17Y7eO0vXqibsGiBEB0BgN53/snHB2je9JlCKDBLDAWGicFAJ0AQIQqsBf1xb61HAkwQLHh8RZY/fS8s4xMfMzYfv4jC7Fdf1aMV2P8DPifEYn/3KEEAAAAASUVORK5CYII=";

        /// <summary>
        /// Raised when a removal is confirmed. It receives the caller's own ImageViewerImage, which
        /// already has IsDeleted set to true.
        /// </summary>
        [Parameter]
        public EventCallback<ImageViewerImage> OnImageRemovedCallback { get; set; }

        /// <summary>
        /// Supplied by dependency injection before the component is used. The null! initialiser
        /// only satisfies nullable analysis and is never meant to be read.
        /// </summary>
        [Inject]
#pragma warning disable IDE0044 // Add readonly modifier
        private IStringLocalizer<MiscStrings> MiscStrings { get; set; } = null!;
#pragma warning restore IDE0044 // Add readonly modifier

        /// <summary>
        /// Empties the list and then schedules a re-render on the renderer's context. This lets a
        /// parent or a non-UI caller clear the viewer without being on the render thread itself.
        /// </summary>
        public async Task ClearImagesAsync()
        {
            internalList.Clear();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Builds a new list of the wrapped ImageViewerImage values in insertion order. Adding to
        /// or removing from the returned list does not change what the viewer shows, and an empty
        /// viewer yields an empty list rather than null.
        /// </summary>
        public List<ImageViewerImage> GetImages()
        {
            return internalList.Select(x => x.ImageViewerImage).ToList();
        }

        /// <summary>
        /// Appends the given files to the files already shown instead of replacing them.
        /// </summary>
        public async Task AddImagesAsync(List<ImageViewerImage> imageViewerImages)
        {
            // A null or empty argument returns at once, so no re-render is requested.
            if (imageViewerImages == null || imageViewerImages.Count == 0)
            {
                return;
            }

            var newList = new List<ImageViewerInternalImage>();

            foreach (var image in imageViewerImages)
            {
                // Files without bytes keep an empty ImageData. For those, GetImageDataString is
                // never called and the entry depends only on ImageUrl, which is copied from
                // FileUrl.
                var imageData = string.Empty;
                if (image.ImageData != null && image.ImageData.Length > 0)
                {
                    imageData = GetImageDataString(image);
                }

                // A fresh Guid identifies the entry for the delete-confirmation toggle, because
                // the caller's object carries no key of its own here.
                var uiImage = new ImageViewerInternalImage
                {
                    Guid = Guid.NewGuid(),
                    ImageHtmlTag = (MarkupString)string.Empty,
                    ImageViewerImage = image,
                    ImageData = imageData,
                    ImageUrl = image.FileUrl,
                    ReferenceId = image.ReferenceId
                };

                newList.Add(uiImage);
            }

            // Entries are built in a separate list first and then added in one step before a
            // single re-render, so a batch of files causes one render rather than one per file.
            internalList.AddRange(newList);
            await InvokeAsync(StateHasChanged);
        }

        private MarkupString GetImageAsHtmlTag(string imageData, string imageToolTip)
        {
            return (MarkupString)$"<img src=\"{imageData}\" alt=\"{imageToolTip}\">";
        }

        /// <summary>
        /// Picks the display source from the file's extension. Example: "Scan.JPG" becomes ".JPG",
        /// then "jpg", which is in the list, so the result is "data:image/jpg;base64," followed by
        /// the encoded bytes. "report.pdf" gets the PDF icon and "notes.docx" gets the generic
        /// icon.
        /// </summary>
        private string GetImageDataString(ImageViewerImage image)
        {
            // Repeats the caller's check so this method also returns an empty string on its own
            // when there are no bytes.
            if (image.ImageData == null || image.ImageData.Length == 0)
            {
                return string.Empty;
            }

            // A name without an extension gives an empty string, and a null name gives null. In
            // both cases the lookup below fails and the generic icon is returned.
            var ext = Path.GetExtension(image.FileName);
            // The null-conditional keeps a null extension as null instead of throwing. Trimming
            // and lower-casing make ".PNG" and "png" compare equal to the list entry.
            ext = ext?.TrimStart('.').ToLower();

            if (imageExtensions.Contains(ext))
            {
                var base64String = Convert.ToBase64String(image.ImageData);
                return "data:image/" + ext + ";base64," + base64String;
            }

            // The check for "pdf" runs only after the image lookup, because "pdf" is not one of
            // the image extensions.
            if (ext == "pdf")
            {
                return fileIconBase64ImageDataPdf;
            }
            else
            {
                return fileIconBase64ImageData;
            }
        }

        /// <summary>
        /// Holds the Guid of the single entry whose delete confirmation is open, or null when none
        /// is open. Only one entry can be awaiting confirmation at a time.
        /// </summary>
        private Guid? deleteImageGuid;

        /// <summary>
        /// Toggles the confirmation. Clicking entry A sets it to A, and clicking A again clears it.
        /// Clicking B while A is pending moves the confirmation straight to B.
        /// </summary>
        private void OnShowDeleteConfirmationClick(Guid guid)
        {
            if (deleteImageGuid == guid)
            {
                deleteImageGuid = null;
            }
            else
            {
                deleteImageGuid = guid;
            }
        }

        /// <summary>
        /// Confirming does not take the entry out of internalList. It sets IsDeleted on the
        /// caller's object and notifies the parent, so GetImages still returns this file with the
        /// flag set.
        /// </summary>
        private void OnRemoveItemFromListClick(ImageViewerInternalImage image)
        {
            image.ImageViewerImage.IsDeleted = true;
            OnImageRemovedCallback.InvokeAsync(image.ImageViewerImage);
        }

        /// <summary>
        /// Closes any open confirmation whichever entry it belonged to, because only one can be
        /// open at a time.
        /// </summary>
        private void OnRemoveItemFromListCancelClick(Guid guid)
        {
            deleteImageGuid = null;
        }
    }
}
