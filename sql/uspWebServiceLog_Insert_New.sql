CREATE TABLE dbo.WebServiceLog (
    Id int IDENTITY PRIMARY KEY,
    Username nvarchar(max),
    MethodName nvarchar(max),
    Duration int,
    Ip nvarchar(max),
    GlobalUniqueId uniqueidentifier,
    Description nvarchar(max),
    CreateDate datetime NOT NULL DEFAULT GETDATE()
);
GO

CREATE PROCEDURE dbo.uspWebServiceLog_Insert_New
    @username nvarchar(max), @methodName nvarchar(max), @duration int, @ip nvarchar(max),
    @globalUniqueId uniqueidentifier, @description nvarchar(max)
AS
    INSERT INTO dbo.WebServiceLog (Username, MethodName, Duration, Ip, GlobalUniqueId, Description)
    VALUES (@username, @methodName, @duration, @ip, @globalUniqueId, @description);
GO
