DROP TABLE IF EXISTS Teams;
CREATE TABLE Teams (
    TeamName text PRIMARY KEY,
    Password text,
    EmailId text,
    City text,
    SecretQuestion text,
    SecretAnswer text,
    MatchesPlayed int,
    MatchesWon int,
    MatchesLost int,
    MatchesDrawn int,
    TotalGoalsScored int,
    TotalGoalsConceded int,
    TeamPicture text,
    AccountType text
);
INSERT INTO Teams (TeamName, Password, EmailId, City, SecretQuestion, SecretAnswer, TeamPicture, AccountType)
VALUES ('admin', 'admin', 'admin@matchdaylive.local', 'London', 'First club?', 'MatchDayLive', 'blank.png', 'admin');
